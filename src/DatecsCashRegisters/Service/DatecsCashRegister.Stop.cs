/*
 * Closes the cash register's link to its fiscal printer driver. Stop closes an open connection on
 * _fP, drops the reference, logs the stop and sets _state to Stopped. If an error is thrown, it
 * logs the driver's last error codes and texts, marks the device Offline and calls itself again.
 * The Offline check on _state limits that retry to one nested call. A separate static helper kills
 * every running process whose name equals FR_PROCESS_NAME.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

#pragma warning disable 1591

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    internal sealed partial class DatecsCashRegister : ICashRegister
    {
        #region Public and private methods

        /// <summary>
        /// Matches process names exactly. Stop in this file does not call it.
        /// </summary>
        private static void StopFiscalPrinterProcess()
        {
            var processes = Process.GetProcesses();
            foreach (var process in processes)
            {
                if (process.ProcessName == FR_PROCESS_NAME)
                    process.Kill();
            }
        }

        public void Stop()
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod()?.Name} :: started.");
            try
            {
                // A null _fP means there is nothing to close, so only the debug lines are logged
                // and _state keeps its value.
                if (_fP != null)
                {
                    if (_fP.connected_ToDevice)
                        _fP.CLOSE_CONNECTION();
                    // The reference is cleared even when no connection was open, so a later Stop
                    // finds null and skips this block.
                    _fP = null;

                    PluginContext.Log.Info(
                        $"{MethodBase.GetCurrentMethod()?.Name} :: Device: {DeviceName} ({_deviceId}) was stopped");
                    // _state becomes Stopped only on this path; the catch blocks set Offline
                    // instead.
                    _state = State.Stopped;
                }
            }
            catch (DeviceException e)
            {
                PluginContext.Log.Error(
                    $"{MethodBase.GetCurrentMethod()?.Name}: {DeviceName} ({DeviceId}) was stopped, because printer couldn't be open.");
                PluginContext.Log.Error(
                    $"{MethodBase.GetCurrentMethod()?.Name} :: Error code - {(int)_fP.LastError}, Error text - {_fP.LastErrorText}");
                PluginContext.Log.Error(
                    $"{MethodBase.GetCurrentMethod()?.Name} :: ErrorEx code - {(int)_fP.LastErrorEx}, ErrorEx text - {_fP.LastErrorExText}");
                PluginContext.Log.Error(e.Message);

                // Mark the device Offline, then run Stop again to retry closing; a device already
                // Offline is not retried, so a close that keeps failing ends here.
                if (_state != State.Offline)
                {
                    _state = State.Offline;
                    Stop();
                }
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(
                    $"{MethodBase.GetCurrentMethod()?.Name}: {DeviceName} ({DeviceId}) internal error.");
                PluginContext.Log.Error(
                    $"{MethodBase.GetCurrentMethod()?.Name} :: Error code - {(int)_fP.LastError}, Error text - {_fP.LastErrorText}");
                PluginContext.Log.Error(
                    $"{MethodBase.GetCurrentMethod()?.Name} :: ErrorEx code - {(int)_fP.LastErrorEx}, ErrorEx text - {_fP.LastErrorExText}");
                PluginContext.Log.Error(e.Message);

                // Same single retry as above: the nested call starts with Offline already set, so
                // a repeated failure does not recurse further.
                if (_state != State.Offline)
                {
                    _state = State.Offline;
                    Stop();
                }
            }

            // Also runs after either catch and after any nested Stop, so a retried stop logs
            // "finished" twice.
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod()?.Name} :: finished.");
        }

        #endregion
    }
}
