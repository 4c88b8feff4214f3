/*
 * Opens a refund receipt on the printer that points back to the original sale. The original order
 * is loaded from local storage and its receipt number, UNP and time are read. The fiscal-open
 * command yields the last cheque number for a new UNP. Then a refund invoice or a plain refund
 * receipt is opened. The returned flag tells Refund whether client details must be printed. Every
 * failure inside is reported as PaymentActionFailedException carrying the original message.
 */
using System;
using System.Data.SqlServerCe;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Properties;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    internal sealed partial class DatecsCashRegister : ICashRegister
    {
        #region Fiscal refund request

        /// <summary>
        /// doing fiscal refund request
        /// </summary>
        /// <param name="chequeTask"></param>
        /// <param name="viewManager"></param>
        private bool OpenFiscalRefund(ChequeTask chequeTask, IViewManager viewManager)
        {
            _log.StartMethod();
            // The missing-order exception below is also caught by this block and rethrown with the
            // same message.
            try
            {
                var orderEntity = GetOrderEntity(chequeTask);
                // Without a stored order the refund cannot reference the original receipt, so
                // nothing is opened on the device.
                if (orderEntity is null)
                {
                    _log.DebugError("Has no information in the database");
                    throw new PaymentActionFailedException("Has no information in the database.");
                }

                var output = "";
                string storno_DateTime = orderEntity.DateTime;
                // The fiscal memory number comes from the connected device now, not from the
                // stored order.
                string storno_FMNumber = _fP.device_Number_FMemory;
                _log.DebugInfo("storno_FMNumber is", storno_FMNumber);
                string storno_Reason = Resource.ResonReturnString;

                // Both counters are filled by ref by whichever open call runs, and are only logged
                // at the end.
                string allReceiptCount = "";
                string stornoReceiptCount = "";

                // get operator code
                string operatorNumber = _fP.Operator_Code.ToString();

                // get till number
                string tillNumber = _fP.Till_Number.ToString();
                _log.DebugInfo("tillNumber is", tillNumber);

                // get refund type
                string storno_Type = PluginStornoTypeHelpers.GetStornoType(viewManager);
                // The original receipt's number and UNP come from the stored order and identify
                // the sale being refunded.
                string storno_DocumentNumber = orderEntity.FiscalReceiptCount;
                string storno_UNP = orderEntity.UNP;
                _log.DebugInfo("storno_UNP is", storno_UNP);

                // create CmdCommand
                FiscalCommand(() =>
                    ExecuteCommands.CmdCommand(_fP, CMD_FISCAL_OPEN, "", ref output)
                );

                // The output of the fiscal-open command is parsed for the last cheque number. The
                // new refund's UNP is built from it and the operator, so it differs from
                // storno_UNP.
                var lastchequeNumber = SalesHelper.TryGetLastChequeNumber(output);
                string UNP = SalesHelper.GetUNP(_fP, lastchequeNumber, operatorNumber);

                // create the refund receipt
                bool isFiscalInvoice = orderEntity.IsInvoice && Settings.Default.FiscalInvoices;
                // Both the stored order and the current setting must say invoice. If
                // FiscalInvoices is off now, an invoiced sale is refunded as a plain receipt.
                if (isFiscalInvoice)
                {
                    string invoiceNumber = orderEntity.InvoiceNumber.ToString();
                    // The invoice variant also carries the original invoice number; the other
                    // arguments match the plain refund below.
                    FiscalCommand(() =>
                        ExecuteReceiptInvoice.RefundInvoiceOpen(_fP, operatorNumber, OPERATOR_PASSWORD,
                                             tillNumber,
                                             invoiceNumber,
                                             UNP,
                                             storno_Type,
                                             storno_DocumentNumber,
                                             storno_UNP,
                                             storno_DateTime,
                                             storno_FMNumber,
                                             storno_Reason,
                                             ref allReceiptCount,
                                             ref stornoReceiptCount));
                }
                else
                {
                    FiscalCommand(() =>
                        ExecuteReceiptFiscal.OpenRefund(_fP, operatorNumber, OPERATOR_PASSWORD, tillNumber,
                                      UNP,
                                      storno_Type,
                                      storno_DocumentNumber,
                                      storno_UNP,
                                      storno_DateTime,
                                      storno_FMNumber,
                                      storno_Reason,
                                      ref allReceiptCount,
                                      ref stornoReceiptCount));
                }
                _log.FinishMethod("AllReceiptCount : " + allReceiptCount + ". stornoReceiptCount : " + stornoReceiptCount);
                // Refund uses this flag to print client info only for invoice refunds.
                return isFiscalInvoice;
            }
            catch (Exception error)
            {
                // The original exception is logged here; the rethrown exception keeps only its
                // message.
                _log.DebugError(error);
                throw new PaymentActionFailedException(error.Message);
            }
        }

        /// <summary>
        /// Returns null when the storage holds no entity for the order. Callers check for it or use
        /// null-conditional access.
        /// </summary>
        private OrderEntity GetOrderEntity(ChequeTask chequeTask) =>
            _storage.TryGetOrderEntityByOrderId(chequeTask.OrderId);

        #endregion

        /// <summary>
        /// Passes null where DoFiscalInvoice passes the device's global counter.
        /// </summary>
        public CashRegisterResult GetCashRegisterData() => GetCashRegisterData(null);
    }
}
