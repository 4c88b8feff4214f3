/*
 * Carries out the payment, closing and footer-text steps of a fiscal receipt, plus the
 * open-session and pay-in operations. ProcessPayments wraps each cash and card payment in a
 * strategy object and runs them in turn on the shared _fP. EndFiscalOperation closes the receipt,
 * and AddTextInCheque prints footer lines after the total. InitOpenReceipt supplies the operator
 * number, till number and UNP that OpenFiscalReceipt needs before it opens the receipt. A payment
 * failure cancels the open receipt and is rethrown as PaymentActionFailedException.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brarovo.Front.Api.Data.Device.Documents.Fiscal;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;
using DatecsExecuteCommands = Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using StrategyProcessPayments = Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.StrategyProcessPayments;

#endregion

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    internal sealed partial class DatecsCashRegister
    {
        private void ProcessPayments(ChequeTask chequeTask, IViewManager viewManager, bool isRefund)
        {
            PluginLog.StartMethod(_log);

            try
            {
                // Each payment becomes one strategy with its sum and PaymentRegisterId. Cash
                // strategies come first, then card strategies, each in the task's list order.
                List<IPaymentProcessingStrategy> paymentProcessingStrategies = new List<IPaymentProcessingStrategy>();
                chequeTask.CashPayments.ForEach(item =>
                {
                    paymentProcessingStrategies.Add(new StrategyProcessPayments.PaymentCashStrategy(item.Sum, item.PaymentRegisterId));
                });
                chequeTask.CardPayments.ForEach(item =>
                {
                    paymentProcessingStrategies.Add(new StrategyProcessPayments.PaymentCardStrategy(item.Sum, item.PaymentRegisterId));
                });

                // When the task has no cash and no card payments at all, a single internal service
                // strategy is run instead.
                if (chequeTask is { CardPayments.Count: 0, CashPayments.Count: 0 })
                {
                    paymentProcessingStrategies.Add(new StrategyProcessPayments.PaymentInternalServiceStrategy());
                }

                // The same isRefund value is handed to every strategy, and DoFiscalCheque passes
                // false.
                paymentProcessingStrategies.ForEach(p => { p.Process(_fP, isRefund); });
            }
            catch (Exception e)
            {
                // A failure in building or running any strategy, even after earlier payments were
                // processed, cancels the whole receipt and reports the exception message to the
                // front.
                PluginLog.FinishMethod(_log);
                // cancel receipt and return error message to frontend
                DatecsExecuteCommands.ExecuteReceipt.ReceiptCancel(_fP);

                throw new PaymentActionFailedException(e.Message, false);
            }

            PluginLog.FinishMethod(_log);
        }

        private void EndFiscalOperation()
        {
            PluginLog.StartMethod(_log);

            string allReceiptCount = "";
            string fiscalReceiptCount = "";

            // Close fills the total and fiscal receipt counters by ref. Here they are only logged.
            FiscalCommand(() => DatecsExecuteCommands.ExecuteReceipt.Close(_fP, ref allReceiptCount,
                ref fiscalReceiptCount));

            PluginLog.DebugInfo(_log,
                $@"AllReceiptCount : {allReceiptCount}. fiscalReceiptCount : {fiscalReceiptCount}");

            PluginLog.FinishMethod(_log);
        }

        private void InitOpenReceipt(out string operatorNumber, out string tillNumber, out string UNP)
        {
            PluginLog.StartMethod(_log);

            operatorNumber = _fP.Operator_Code.ToString();
            tillNumber = _fP.Till_Number.ToString();

            string output = "";
            
            // CMD_FISCAL_OPEN is sent with an empty argument. TryGetLastChequeNumber parses its
            // reply, and the resulting number, _fP and the operator number are passed to GetUNP.
            FiscalCommand(() => DatecsExecuteCommands.ExecuteCommands.CmdCommand(_fP, CMD_FISCAL_OPEN, "", ref output));

            int linesCount = SalesHelper.TryGetLastChequeNumber(output);

            // Generate a UNP
            UNP = SalesHelper.GetUNP(_fP, linesCount, operatorNumber);

            PluginLog.FinishMethod(_log, $@"UNP is", UNP);
        }

        private void AddTextInCheque(IEnumerable<string> strings)
        {
            PluginLog.StartMethod(_log, $@"Print data is:", strings);

            // If any single line is longer than MAX_LENGTH_STRING, the whole sequence goes through
            // the Substring extension, not just the long line.
            if (strings.Any(x => x.Length > SubStringExtensions.MAX_LENGTH_STRING))
            {
                strings = strings.Substring();
            }

            // Blank or whitespace-only lines are skipped. Each remaining line is trimmed and
            // printed after the receipt total with its own device command.
            strings.Where(text => !string.IsNullOrWhiteSpace(text))
                .ForEach(text =>
                {
                    FiscalCommand(() =>
                        DatecsExecuteCommands.ExecuteReceiptFiscal.PrintTextAfterTotal(_fP, text?.Trim())
                    );
                });

            PluginLog.FinishMethod(_log);
        }

        #region IDevice - Common methods

        /// <summary>
        ///  Opens session by given task and also returns data about drawer status.
        /// </summary>
        /// <param name="task">Task to be executed.</param>
        /// <param name="cashier">Cashier who started the task, may be null if first opening on day.</param>
        /// <param name="viewManager">To show UI. May be null for transferring tasks with no UI needed, see <seealso cref="TransferDayTaskImpl" />.</param>
        /// <returns>Data about actual cash.</returns>
        public CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");

            // No device command opens the session here. After CheckStarted, the method only logs
            // and returns the current totals.
            CheckStarted();

            PluginContext.Log.InfoFormat("Device: {0} ({1}). Session opened.", DeviceName, _deviceId);

            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");

            return GetCashRegisterData();
        }


        /// <summary>
        ///  Deposits a sum into the cash register.
        /// </summary>
        /// <param name="task">Specifies the amount of money to deposit</param>
        /// <param name="cashier">Specifies which cashier has to deposit the sum</param>
        /// <param name="viewManager">To show UI. May be null for transferring tasks with no UI needed, see <seealso cref="TransferDayTaskImpl" />.</param>
        /// <returns>Data about actual cash.</returns>
        public CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log,
                $"{MethodBase.GetCurrentMethod().Name} {task.Sum} :: started.");

            string outputValue = string.Empty;

            CheckStarted();

            // The sum is sent as a positive value on the shared cash-in/cash-out command. DoPayOut
            // sends the same command with a leading minus.
            var cash = SalesHelper.DecimalToFormattedStrings(task.Sum, "F2");

            FiscalCommand(() =>
                DatecsExecuteCommands.ExecuteCommands.CmdCommand(_fP, COMMAND_CASH_IN_CASH_OUT, cash, ref outputValue)
            );

            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. PayIn.", DeviceName, _deviceId);

            PluginHelpers.Debug(PluginContext.Log,
                $"{MethodBase.GetCurrentMethod().Name} {task.Sum} :: finished. cash : {cash}. outputValue : {outputValue}");

            return GetCashRegisterData();
        }
        #endregion
    }
}
