using FP3530;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.StrategyProcessPayments
{
    /// <summary>
    /// Чек без оплат (например, полностью оплаченный предоплатой): закрывается на остаток суммы
    /// </summary>
    internal sealed class PaymentInternalServiceStrategy : IPaymentProcessingStrategy
    {
        public void Process(CFD_BGR myFP, bool isRefund)
        {
            PluginPaymentHelps.PrintPayment(myFP, PaymentMode.Cash, string.Empty);
        }
    }
}
