using FP3530;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface
{
    /// <summary>
    /// Печать оплаты в открытом чеке
    /// </summary>
    internal interface IPaymentProcessingStrategy
    {
        void Process(CFD_BGR myFP, bool isRefund);
    }
}
