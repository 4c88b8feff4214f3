/*
 * Prints a non-cash payment of a fixed sum, choosing the device payment mode from the payment
 * register id and formatting the sum with two decimals; the refund flag is ignored.
 */
using System;
using FP3530;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.StrategyProcessPayments
{
    /// <summary>
    /// Безналичная оплата: тип оплаты устройства - по идентификатору платежного регистра
    /// </summary>
    internal sealed class PaymentCardStrategy : IPaymentProcessingStrategy
    {
        private readonly decimal _sum;
        private readonly PaymentMode _paymentMode;

        public PaymentCardStrategy(decimal sum, string paymentRegisterId)
        {
            _sum = sum;
            // Enum.TryParse also accepts any number and names such as "Cash", so the IsDefined
            // check sends e.g. "7" or an unparsable id to Card, while "3" selects Voucher.
            _paymentMode = Enum.TryParse(paymentRegisterId, out PaymentMode mode) && Enum.IsDefined(typeof(PaymentMode), mode)
                ? mode
                : PaymentMode.Card;
        }

        public void Process(CFD_BGR myFP, bool isRefund)
        {
            PluginPaymentHelps.PrintPayment(myFP, _paymentMode, SalesHelper.DecimalToFormattedStrings(_sum, "F2"));
        }
    }
}
