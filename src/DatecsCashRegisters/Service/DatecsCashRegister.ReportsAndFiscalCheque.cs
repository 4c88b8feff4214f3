/*
 * Handles cash-out, X and Z reports, and the fiscal cheque sequence for the Datecs device. Each
 * report or cash operation sends a single command through FiscalCommand and then returns fresh
 * totals from GetCashRegisterData. DoFiscalCheque runs a fixed order of steps: open the receipt,
 * print sale lines, apply payments, print footer text, close, and save the order.
 * OpenFiscalReceipt stores the fiscal receipt count and UNP in fields that the final save step
 * reads. Any failure while opening cancels the receipt and surfaces as a
 * PaymentActionFailedException.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Data.Terminal;
using Brarovo.Front.Api.DatecsCashRegisterPlugin;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    sealed partial class DatecsCashRegister : ICashRegister
    {
        public CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, string.Format("{0} {1} :: started.", MethodBase.GetCurrentMethod().Name, task.Sum));
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. PayOut.", DeviceName, _deviceId);
            var output = string.Empty;
            // Pay-out reuses the cash-in/cash-out command with a minus sign placed before the
            // F2-formatted sum. For example, a task sum of 15 is sent as "-" followed by the
            // formatted 15, such as "-15.00".
            var sum = "-" + SalesHelper.DecimalToFormattedStrings(task.Sum, "F2");
            FiscalCommand(()=> ExecuteCommands.CmdCommand(_fP, COMMAND_CASH_IN_CASH_OUT, sum, ref output));
            PluginHelpers.Debug(PluginContext.Log, string.Format("{0} {1} :: finished. : cash : {2}. outputValue : {3}", MethodBase.GetCurrentMethod().Name, task.Sum, sum, output));
            return GetCashRegisterData();
        }

        public CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: started.");
            string errorCode = string.Empty;
            CheckStarted();
            // The X and Z reports share CMD_Z_X_REPORT and differ only in the argument, X_REPORT
            // or PRINT_Z_REPORT. Here the reply string in errorCode is not used afterwards.
            FiscalCommand(() => ExecuteCommands.CmdCommand(_fP, CMD_Z_X_REPORT, X_REPORT, ref errorCode));
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. X-Report printed.", DeviceName, _deviceId);
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: finished.");
            return GetCashRegisterData();
        }

        public CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: started.");
            CheckStarted();
            string errorCode = string.Empty;
            FiscalCommand(() => ExecuteCommands.CmdCommand(_fP, CMD_Z_X_REPORT, PRINT_Z_REPORT, ref errorCode));
            PluginContext.Log.InfoFormat("Device: {0} ({1}). Z-Report printed.", DeviceName, _deviceId);
            // For the Z report, the reply string only goes to the debug log.
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: finished. errorCode : " + errorCode);
            return GetCashRegisterData();
        }

        public CashRegisterResult DoFiscalCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext operationDataContext)
        {
            _log.StartMethod();
            // Every step works on the same open receipt, in this order. ProcessPayments is called
            // with isRefund false, footer lines are printed after the total, and SaveOrderEntity
            // runs after Close using the _fiscalReceiptCount and _unp that OpenFiscalReceipt set.
            OpenFiscalReceipt();
            ProceedSales(chequeTask, chequeTask.IsPaymentTypeFastReplacement);
            ProcessPayments(chequeTask, viewManager, false);
            var printingTextLines = PrintHelpers.GetFooterWithPrepayments(chequeTask);
            AddTextInCheque(printingTextLines);
            EndFiscalOperation();
            SalesHelper.SaveOrderEntity(_fP, chequeTask, _storage, _fiscalReceiptCount, _unp);
            _log.FinishMethod();
            // The reported document number is the device's GlobalCounter cast to int, not the
            // AllReceipt_Count fallback.
            return GetCashRegisterData((int)_fP.GlobalCounter);
        }

        private void OpenFiscalReceipt()
        {
            _log.StartMethod();
            string allReceiptCount = "";
            string fiscalReceiptCount = "";
            try
            {
                // init_OperatorValues runs before InitOpenReceipt reads Operator_Code and
                // Till_Number from _fP.
                _fP.init_OperatorValues();
                InitOpenReceipt(out string operatorNumber, out string tillNumber, out string UNP);
                FiscalCommand((() => ExecuteReceiptFiscal.ReceiptOpen(_fP, operatorNumber, OPERATOR_PASSWORD, tillNumber, UNP, ref allReceiptCount, ref fiscalReceiptCount)));
                // These fields are assigned only after the open command returns without throwing.
                // SaveOrderEntity in DoFiscalCheque reads them later.
                _fiscalReceiptCount = fiscalReceiptCount;
                _unp = UNP;
            }
            catch (DeviceException ex)
            {
                // Both handlers cancel the receipt before rethrowing with false. A DeviceException
                // is reported with the localized CommandNotExecutedString text, while any other
                // exception keeps its own message.
                _log.DebugError(ex);
                ExecuteReceipt.ReceiptCancel(_fP);
                throw new PaymentActionFailedException(Resource.ResourceManager.GetString("CommandNotExecutedString", System.Globalization.CultureInfo.CurrentCulture), false);
            }
            catch (Exception ex)
            {
                _log.DebugError(ex);
                ExecuteReceipt.ReceiptCancel(_fP);
                throw new PaymentActionFailedException(ex.Message, false);
            }
            _log.FinishMethod("allReceiptCount :" + allReceiptCount + ". fiscalReceiptCount : " + fiscalReceiptCount);
        }
    }
}
