/*
 * Reads live totals from the Datecs device through the shared _fP object and reports them to the
 * front API, together with fixed capabilities, status and drawer state. GetCashRegisterData builds
 * its result from GetCashSum and GetTotalIncomeSum, and the report, pay-in, pay-out and cheque
 * operations elsewhere in the class return that data after they run. GetTotalIncomeSum also drives
 * the duplicate check. IsChequeOperationSuccessful stores a snapshot of the total in the
 * operation's custom data on the first attempt and compares against that snapshot on a retry.
 * Device commands are sent through the FiscalCommand or ExecuteCommand wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Models;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    internal sealed partial class DatecsCashRegister : ICashRegister
    {
        #region Public methods

        /// <summary>
        /// Makes two device round trips, first for the cash in the drawer and then for the total
        /// income. When documentNumber is null, the device's AllReceipt_Count is used instead. The
        /// timestamp is the local machine time, formatted with the current culture, and is not read
        /// from the device.
        /// </summary>
        public CashRegisterResult GetCashRegisterData(int? documentNumber)
        {
            _log.StartMethod();
            var cashSum = GetCashSum();
            var totalIncomeSum = GetTotalIncomeSum();
            var result = new CashRegisterResult(cashSum, totalIncomeSum, null, _fP.device_Number_Serial,
                documentNumber ?? _fP.AllReceipt_Count, null, null, DateTime.Now.ToString(), null, null, null);
            _log.FinishMethod("result is", result);
            return result;
        }

        internal static decimal GetCashSum()
        {
            // The command fills four strings by reference. Only cashSum is converted and returned;
            // servIn and servOut are filled but not used. An empty reply is passed unchanged to
            // StringToDecimal.
            string err = "", cashSum = "", servIn = "", servOut = "";
            FiscalCommand(() => ExecuteCommands.GetCashInfo(_fP, ref err, ref cashSum, ref servIn, ref servOut));

            return SalesHelper.StringToDecimal(cashSum);
        }

        internal static decimal GetTotalIncomeSum()
        {
            // Option "0" is passed as-is to the additional daily info command, which fills eight
            // sums by reference. SalesHelper.GetTotalIncomeSum combines all eight into the single
            // value returned here.
            string Option = "0";
            string SumA = string.Empty, SumB = string.Empty, SumC = string.Empty, SumD = string.Empty,
                SumE = string.Empty, SumF = string.Empty, SumG = string.Empty, SumH = string.Empty;

            ExecuteCommand(() => ExecuteCommands.GetAdditionalDailyInfo(_fP, Option, ref SumA, ref SumB, ref SumC,
                ref SumD, ref SumE, ref SumF, ref SumG, ref SumH));

            return SalesHelper.GetTotalIncomeSum(SumA, SumB, SumC, SumD, SumE, SumF, SumG, SumH);
        }

        public CashRegisterDriverParameters GetCashRegisterDriverParameters()
        {
            // This is a fixed capability set and nothing is queried from the device. Widths are
            // given for font indexes 0 to 2 (44, 42 and 22) even though CanUseFontSizes is false.
            // IsCustomDuplicateCheckSupported is true.
            var driverParams = new CashRegisterDriverParameters
            {
                CanPrintText = true, 
                CanPrintBarcode = true,
                CanPrintLogo = true,
                CanPrintQRCode = true,
                CanUseFontSizes = false,
                Font0Width = 44,
                Font1Width = 42,
                Font2Width = 22,
                IsCancellationSupported = false,
                ZeroCashOnClose = false,
                IsBillTaskSupported = true,
                IsRegisterStatusSupported = false,
                SupportsPayInAfterSessionClose = false,
                PrintNonFiscalPrepayCheque = false,
                PrintDetailedChequeWithPrepay = false,
                IsCustomDuplicateCheckSupported = true
            };
            return driverParams;
        }

        public CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");

            #region Parameters

            string status = "";

            string inputValue = "P";

            #endregion

            // The reply text becomes StatusBarInfo as-is. ErrorCode is read from
            // _fP.lastError_Code immediately after this call, so it holds whatever the device
            // object recorded for this command.
            FiscalCommand(() => ExecuteCommands.CmdCommand(_fP, CMD_PRINTER_STATUS, inputValue, ref status));

            var statusCode = (int) _fP.lastError_Code;

            // SessionStatus comes from the cached _shiftOpenOldState field, not from the device
            // reply above.
            var
                cashRegisterStatus = new CashRegisterStatus
                {
                    ErrorCode = statusCode,
                    SessionStatus = Convert.ToInt32(_shiftOpenOldState),
                    StatusBarInfo = status
                };

            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");
            return cashRegisterStatus;
        }

        public DeviceInfo GetDeviceInfo()
        {
            _log.StartMethod();
            // Returns a snapshot of the in-memory _state that Start sets. Comment is just the enum
            // name, such as Work or Fault.
            return new DeviceInfo
            {
                State = _state,
                Comment = _state.ToString(),
                Settings = _datecsCashRegisterSettings.DeviceSettings
            };
        }

        public QueryInfoResult GetQueryInfo()
        {
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. Get query info.", DeviceName, _deviceId);

            // The front is offered exactly these three command ids, and their display names come
            // from Resource strings.
            var supportedCommands = new List<SupportedCommand>
            {
                new SupportedCommand("PrintLastReceipt", Resource.PrintDuplicateReceipt),
                new SupportedCommand("PrintDiagnosticInfo",
                    Resource.PrintDiagnosticInformation),
                new SupportedCommand("PrintPeriodicReport", Resource.PrintPeriodicReport),
            };

            var result = new QueryInfoResult
            {
                SupportedCommands = supportedCommands,
                CapQueryElectronicJournalByLastSession = false
            };
            return result;
        }

        public bool IsDrawerOpened()
        {

            string Status = string.Empty;
            string inputValue = "D";

            FiscalCommand(() =>
                ExecuteCommands.CmdCommand(_fP, CMD_PRINTER_STATUS, inputValue, ref Status));

            // Only an exact reply of "1" counts as open. "0", an empty string or any other text
            // gives false.
            if (Status == "1")
                return true;

            return false;
        }

        public void OpenDrawer(IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + ":: started.");

            CheckStarted();

            // The drawer pulse length is passed as mSec from the OPTIONS_M_SEC_PULSE constant.
            FiscalCommand(() => ExecuteReceipt.OpenDrawer(_fP, mSec: OPTIONS_M_SEC_PULSE));

            PluginContext.Log.InfoFormat($"{MethodBase.GetCurrentMethod().Name} :: {{0}} ({{1}}). Drawer is open.",
                DeviceName, _deviceId);


            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: finished.");
        }

        /// <summary>
        /// Guards against registering a cheque twice on a retry. On the first attempt no state has
        /// been saved yet. The current total income is serialized into the operation's custom data
        /// and false is returned, so the cheque counts as not yet registered. On a later attempt
        /// with the same context, the saved baseline is compared with the device's current total,
        /// and true means the device already shows the expected change. The baseline is written
        /// only when none exists, so every retry compares against the first snapshot.
        /// </summary>
        private bool IsChequeOperationSuccessful(ChequeTask chequeTask, IOperationDataContext operationDataContext)
        {
            var stateBefore = GetStateBefore(operationDataContext);
            var stateAfter = GetCurrentState();

            if (stateBefore != null)
            {
                if (IsChequeOperationSuccessful(chequeTask, stateBefore, stateAfter))
                {
                    PluginContext.Log.InfoFormat(
                        $"Checking success for operation {chequeTask.Id}, previous operation attempt successful.");
                    return true;
                }

                PluginContext.Log.InfoFormat(
                    $"Checking success for operation {chequeTask.Id}, previous operation attempt unsuccessful, continuing.");
            }
            else
            {
                PluginContext.Log.InfoFormat($"stateBefore == null, setting customData for operation {chequeTask.Id}");
                operationDataContext.SetCustomData(VerifierState.SerializeState(stateAfter));
            }
            return false;
        }
        #endregion
    }
}
