/*
 * Payment helpers for an open receipt: testing for prepayment, building its receipt line, and
 * printing one payment through the fiscal command wrapper.
 */
using System.Collections.Generic;
using FP3530;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
    internal static class PluginPaymentHelps
    {
        public static bool IsTherePrepayment(ChequeTask chequeTask)
        {
            // Needs both at least one prepayment id and a positive sum; a null id list makes the
            // comparison false, not an exception.
            return chequeTask.PrepaymentIds?.Count > 0 && chequeTask.PrepaymentSum > 0;
        }

        /// <summary>
        /// Строки о предоплате, печатаемые перед подвалом чека
        /// </summary>
        public static IEnumerable<string> GetPaymentsStr(ChequeTask chequeTask)
        {
            return new[] { $"Prepayment: {SalesHelper.DecimalToFormattedStrings(chequeTask.PrepaymentSum, "F2")}" };
        }

        /// <summary>
        /// Печатает оплату в открытом чеке; пустая сумма - вся оставшаяся сумма чека
        /// </summary>
        public static void PrintPayment(CFD_BGR myFP, PaymentMode paymentMode, string amount)
        {
            string deviceCode = "", outputAmount = "";
            // The mode's enum value is sent as its number, e.g. Card gives "1"; the device's
            // answer code and amount land in locals and are discarded.
            DatecsCashRegister.FiscalCommand(() => ExecuteReceipt.PrintPayment(myFP, ((int)paymentMode).ToString(), amount, ref deviceCode, ref outputAmount));
        }
    }
}
