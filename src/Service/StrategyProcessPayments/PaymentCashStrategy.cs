/*
 * Prints a cash payment of the sum given at construction, with two decimals; the payment register
 * id and the refund flag are ignored, so a refund prints the same cash payment.
 */
using FP3530;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.StrategyProcessPayments
{
    /// <summary>
    /// Оплата наличными
    /// </summary>
    internal sealed class PaymentCashStrategy : IPaymentProcessingStrategy
    {
        private readonly decimal _sum;

        public PaymentCashStrategy(decimal sum, string paymentRegisterId)
        {
            _sum = sum;
        }

        public void Process(CFD_BGR myFP, bool isRefund)
        {
            PluginPaymentHelps.PrintPayment(myFP, PaymentMode.Cash, SalesHelper.DecimalToFormattedStrings(_sum, "F2"));
        }
    }
}
