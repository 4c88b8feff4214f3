/*
 * Static helpers used while printing receipts on the fiscal device. They pick a signed discount or
 * surcharge amount, format decimal sums with a dot separator, build the UNP string from the device
 * serial, operator and next receipt number, and convert the device's string sums from hundredths
 * to decimals. SaveOrderEntity ties several of them together: for invoices it first reads the last
 * number from the device, then stores an OrderEntity and one PaymentEntity per prepayment id
 * through IStorage. IsInvoice and IsRefund classify a ChequeTask.
 */
using System;
using System.Globalization;
using System.Linq;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
    /// <summary>
    /// Вспомогательный класс для чеков.
    /// </summary>
    internal static class SalesHelper
    {
        private static readonly ILog _log = PluginContext.Log;
        /// <summary>
        /// Stored as InvoiceNumber for receipts that are not invoices.
        /// </summary>
        private const int NO_INVOICE_NUMBER = -1;
        /// <summary>
        /// Fallback for a missing customer code or accounting reason code.
        /// </summary>
        private const string DEFAULT_VALUE = "00000000000";

        /// <summary>
        /// Получить сумму скидки или надбавки.
        /// </summary>
        public static void GetDiscountOrIncreaseAmount(decimal? increaseSum, decimal? discountSum, out decimal discOrIncAmount)
        {
            // A surcharge wins over a discount: increase 5 with discount 3 gives 5; discount 3
            // alone gives -3; when neither is positive (null included), the result stays 0.
            discOrIncAmount = 0m;
            if (increaseSum > 0m)
            {
                discOrIncAmount = increaseSum.GetValueOrDefault();
                return;
            }
            if (discountSum > 0m)
            {
                discOrIncAmount = -(discountSum.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Конвертация десятичной дроби к изменяемому формату.
        /// </summary>
        public static string DecimalToFormattedStrings(ChequeTask chequeTask, bool isRefund, string convertFormat)
        {
            // A refund total includes card payments; a sale formats only cash plus prepayment.
            // Example: cash 10, cards 5, prepayment 2 give 17 for a refund and 12 otherwise.
            if (isRefund)
            {
                return DecimalToFormattedStrings(chequeTask.CashPayment + chequeTask.CardPayments.Sum(x => x.Sum) + chequeTask.PrepaymentSum, convertFormat);
            }
            return DecimalToFormattedStrings(chequeTask.CashPayment + chequeTask.PrepaymentSum, convertFormat);
        }

        /// <summary>
        /// Конвертация десятичной дроби к изменяемому формату.
        /// </summary>
        public static string DecimalToFormattedStrings(decimal? value, string convertFormat)
        {
            // A null sum is logged and becomes an empty string rather than an error.
            if (value == null)
            {
                PluginContext.Log.Warn("DecimalToFormattedStrings  :: value == null");
                return string.Empty;
            }
            // Formatted with the invariant culture, then any comma the format produces becomes a
            // dot; 12.5 with "0.00" gives "12.50".
            return value.Value.ToString(convertFormat, CultureInfo.InvariantCulture).Replace(",", ".");
        }

        /// <summary>
        /// Получить номер платежного документа.
        /// </summary>
        public static string GetUNP(FP3530.CFD_BGR myFP, int lastNumberCheck, string operatorNumber)
        {
            _log.StartMethod();

            // The parameter is a copy, so the caller's counter is unchanged.
            lastNumberCheck++; // increasing number for new check

            // Example: serial ABC, operator "7" and last number 41 give ABC-0007-0000042; PadLeft
            // only pads, so longer parts keep their full length.
            var result = $"{myFP.device_Number_Serial}-{operatorNumber.PadLeft(4, '0')}-{lastNumberCheck.ToString().PadLeft(7, '0')}";

            _log.FinishMethod("result is", result);

            return result;
        }

        /// <summary>
        /// Инициализировать необходимые для печати данные.
        /// </summary>
        public static void InitializeFields(ref string fiscalReceiptCount, ref string unp)
        {
            // Both are reset by reference, so the caller's variables start empty before printing.
            fiscalReceiptCount = String.Empty;
            unp = String.Empty;
        }

        /// <summary>
        /// Сохранение платежного документа.
        /// </summary>
        public static void SaveOrderEntity(FP3530.CFD_BGR myFP, ChequeTask chequeTask, IStorage storage, string fiscalReceiptCount, string unp)
        {
            var orderNumber = NO_INVOICE_NUMBER;
            // Only invoices query the device; every other receipt keeps NO_INVOICE_NUMBER.
            if (IsInvoice(chequeTask))
            {
                var output = "";
                ExecuteCommands.GetCurrentInfo(myFP, ref output);
                // A device reply that is not an integer throws PaymentActionFailedException here,
                // so nothing is stored.
                orderNumber = TryGetLastChequeNumber(output);
                // To avoid increment on next save order
                orderNumber--;
            }

            // Customer fields are trimmed; a missing code or accounting reason code becomes
            // DEFAULT_VALUE and a missing name an empty string. DateTime is the open time as day,
            // month, two-digit year, hours, minutes and seconds.
            var orderEntity = new OrderEntity
            {
                OrderId = chequeTask.OrderId,
                FiscalReceiptCount = fiscalReceiptCount,
                UNP = unp,
                OrderNumber = chequeTask.OrderNumber,
                IsInvoice = IsInvoice(chequeTask),
                AddressInvoice = GetCustomerAddress(chequeTask.CustomerDetailsInfo),
                CustomerDetailsInfoCodeInvoice = chequeTask?.CustomerDetailsInfo?.Code?.Trim() ?? DEFAULT_VALUE,
                CustomerAccountingReasonCodeInvoice = chequeTask?.CustomerDetailsInfo?.AccountingReasonCode?.Trim() ?? DEFAULT_VALUE,
                CustomerNameInvoice = chequeTask?.CustomerDetailsInfo?.Name?.Trim() ?? string.Empty,
                InvoiceNumber = orderNumber,
                DateTime = chequeTask?.OpenTime.ToString("ddMMyyHHmmss")
            };

            // Prepayment links are inserted before the order entity itself is saved.
            if (chequeTask?.PrepaymentIds.Count > 0)
            {
                chequeTask.PrepaymentIds.ForEach(paymentId => storage.InsertPaymentEntity(new PaymentEntity { PaymentId = paymentId, OrderId = orderEntity.OrderId }));
            }

            storage.InsertOrReplace(orderEntity);
        }

        public static int TryGetLastChequeNumber(string output)
        {
            _log.StartMethod();
            int lastNumberCheck;
            // Any non-integer reply, an empty one included, ends the payment action with the
            // localized CommandNotExecutedString message.
            if (!int.TryParse(output, out lastNumberCheck))
            {
                _log.DebugError(":!Int32.TryParse(output, out lastNumberCheck)", null);
                throw new PaymentActionFailedException(Resource.ResourceManager.GetString("CommandNotExecutedString"), false);
            }

            return lastNumberCheck;
        }

        /// <summary>
        /// Получить адрес заказчика.
        /// </summary>
        public static string GetCustomerAddress(OrganizationDetailsInfo customerDetails)
        {
            var address = string.Empty;

            if (customerDetails == null)
            {
                return address;
            }

            // An empty or null address becomes a dash placeholder; otherwise it passes through
            // SubStrMaxLength.
            address += string.IsNullOrEmpty(customerDetails.Address) ?
                        "-------" : customerDetails.Address.SubStrMaxLength();

            return address;
        }

        /// <summary>
        /// Конвертация строки в кв.дроби decimal с возможным количество знаков после запятой.
        /// </summary>
        public static decimal StringToDecimal(string cashSum)
        {
            // Device sums are in hundredths: "12345" gives 123.45 and empty or null gives 0;
            // decimal.Parse uses the current culture and throws on non-numeric text.
            return string.IsNullOrEmpty(cashSum) ? 0m : decimal.Parse(cashSum) / 100;
        }

        /// <summary>
        /// Получить общую суммы дохода.
        /// </summary>
        public static decimal GetTotalIncomeSum(string SumA, string SumB, string SumC, string SumD, string SumE, string SumF, string SumG, string SumH)
        {
            // Each of the eight sums gets the same conversion, so any empty one counts as zero.
            return SalesHelper.StringToDecimal(SumA) + SalesHelper.StringToDecimal(SumB) + SalesHelper.StringToDecimal(SumC) + SalesHelper.StringToDecimal(SumD) + SalesHelper.StringToDecimal(SumE) + SalesHelper.StringToDecimal(SumF) + SalesHelper.StringToDecimal(SumG) + SalesHelper.StringToDecimal(SumH);
        }

        /// <summary>
        /// Проверка, выполняется ли печать счета
        /// </summary>
        public static bool IsInvoice(ChequeTask chequeTask)
        {
            _log.StartMethod($"chequeTask.EInvoiceType {chequeTask.EInvoiceType}");
            // Only Detailed and Envelope count as invoices; any other EInvoiceType does not.
            var isInvoice = chequeTask.EInvoiceType == EInvoiceType.Detailed
                || chequeTask.EInvoiceType == EInvoiceType.Envelope;
            _log.FinishMethod($"isInvoice {isInvoice}");
            return isInvoice;
        }

        public static bool IsRefund(ChequeTask chequeTask)
        {
            return chequeTask.IsRefund;
        }
    }
}
