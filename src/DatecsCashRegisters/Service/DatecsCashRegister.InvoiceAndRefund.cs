/*
 * Prints fiscal invoices and refunds with the same sequence: open the receipt, add sales, take
 * payments, print client details, close. An invoice needs a valid customer and records its receipt
 * count and UNP in fields. After closing, those are saved with the order to _storage, the store
 * GetOrderEntity reads for refunds. A refund needs enough cash, opens through OpenFiscalRefund,
 * and prints client details only when that returns true.
 */
using System;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    internal sealed partial class DatecsCashRegister
    {
        public CashRegisterResult DoFiscalInvoice(ChequeTask chequeTask, IViewManager viewManager,
            IOperationDataContext operationDataContext)
        {
            _log.StartMethod(@"");

            // The customer is checked before anything is opened, so no receipt needs cancelling on
            // this failure.
            if (!SalesValidator.ValidateCustomer(chequeTask.CustomerDetailsInfo))
            {
                PluginHelpers.Debug(PluginContext.Log, "This Customer had emptied");
                throw new PaymentActionFailedException(Resource.UnknowInformationAboutClient, false);
            }


            // Order matters: sales and payments need an open receipt, and EndFiscalOperation
            // closes it last.
            OpenFiscalInvoice(viewManager);

            ProceedSales(chequeTask, chequeTask.IsPaymentTypeFastReplacement);

            ProcessPayments(chequeTask, viewManager, false);

            var footContentList = PrintHelpers.GetFooterWithPrepayments(chequeTask);

            AddTextInCheque(footContentList);

            PrintClientInfo(chequeTask, false);

            EndFiscalOperation();
            // Runs only after the close succeeds, so a failed close saves nothing.
            SalesHelper.SaveOrderEntity(_fP, chequeTask, _storage, _fiscalReceiptCount, _unp);
            _log.FinishMethod();
            // The device's global counter is passed here; Refund uses the parameterless overload.
            return GetCashRegisterData((int)_fP.GlobalCounter);
        }

        private void PrintClientInfo(ChequeTask chequeTask, bool isRefund)
        {
            string taxNo;
            string receiverName;
            string clientName;
            string EIK;
            string customerAddress;
            _log.StartMethod($"isRefund is {isRefund}");
            var EIKType = "^";
            var sellerName = chequeTask.CashierName;
            // A refund takes client details from the stored order, not the task. A missing order
            // gives default codes and empty names.
            if (isRefund)
            {
                var order = GetOrderEntity(chequeTask);

                customerAddress = order?.AddressInvoice?.SubStrMaxLength() ?? string.Empty;
                EIK = order?.CustomerDetailsInfoCodeInvoice ?? DEFAULT_VALUE;
                taxNo = order?.CustomerAccountingReasonCodeInvoice ?? DEFAULT_VALUE;
                receiverName = order?.CustomerNameInvoice?.SubStrMaxLength() ?? string.Empty;
                clientName = order?.CustomerNameInvoice?.SubStrMaxLength() ?? string.Empty;
            }
            else
            {
                customerAddress = SalesHelper.GetCustomerAddress(chequeTask.CustomerDetailsInfo);
                // The EIK is trimmed; a missing code or tax number falls back to DEFAULT_VALUE.
                EIK = chequeTask.CustomerDetailsInfo.Code?.Trim() ?? DEFAULT_VALUE;
                taxNo = chequeTask.CustomerDetailsInfo.AccountingReasonCode ?? DEFAULT_VALUE;
                // Receiver and client get the same customer name.
                receiverName = chequeTask?.CustomerDetailsInfo?.Name?.SubStrMaxLength() ?? string.Empty;
                clientName = chequeTask?.CustomerDetailsInfo?.Name?.SubStrMaxLength() ?? string.Empty;
            }

            FiscalCommand(() => ExecuteReceiptInvoice.PrintClientInfo(_fP, EIKType, EIK, sellerName, receiverName,
                clientName, taxNo, customerAddress));
            _log.FinishMethod();
        }

        private void OpenFiscalInvoice(IViewManager viewManager)
        {
            _log.StartMethod(@"");
            var allReceiptCount = "";
            var fiscalReceiptCount = "";
            try
            {
                _fP.open_InvoiceReceipt();
                InitOpenReceipt(out var operatorNumber, out var tillNumber, out var UNP);
                FiscalCommand(() => ExecuteReceiptInvoice.Open(_fP, operatorNumber, OPERATOR_PASSWORD, tillNumber, EXTENDED_INVOICE_RECEIPT,
                    UNP, ref allReceiptCount, ref fiscalReceiptCount));
                // The fields change only after Open succeeds, so a failed open leaves the previous
                // values.
                _fiscalReceiptCount = fiscalReceiptCount;
                _unp = UNP;
            }
            catch (Exception e)
            {
                // Every failure in the block is reported as an exhausted invoice range. Confirming
                // the popup runs InitInvoice. Either way, the receipt is cancelled and the
                // operation fails.
                if (viewManager.ShowOkCancelPopup(Resource.IssueInvoiceString,
                    Resource.RangeInvoiceHasBeenExhausted))
                {
                    InitInvoice(viewManager);
                }

                ExecuteReceipt.ReceiptCancel(_fP);
                _log.DebugError($"{nameof(Resource.RangeInvoiceHasBeenExhausted)}", e);
                throw new PaymentActionFailedException(Resource.RangeInvoiceHasBeenExhausted + ", ERROR: " + e.Message, false);
            }

            _log.FinishMethod();
        }

        public CashRegisterResult Refund(ChequeTask chequeTask, IViewManager viewManager)
        {
            _log.StartMethod(@"");
            // The cash check runs before anything is opened on the device.
            if (!SalesValidator.IsEnoughCash(chequeTask))
            {
                _log.DebugError("Not enough money.");
                throw new PaymentActionFailedException(Resource.NotEnoughCash, false);
            }

            // True means an invoice refund, which needs client details.
            var isFiscal = OpenFiscalRefund(chequeTask, viewManager);

            ProceedSales(chequeTask, chequeTask.IsPaymentTypeFastReplacement);

            ProcessPayments(chequeTask, viewManager, isRefund: true);


            if (isFiscal) PrintClientInfo(chequeTask, true);

            EndFiscalOperation();
            _log.FinishMethod();
            return GetCashRegisterData();
        }
    }
}
