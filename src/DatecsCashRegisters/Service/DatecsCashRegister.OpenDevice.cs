/*
 * Opens the connection to the fiscal printer object _fP over COM or TCP/IP, as chosen by _isCom.
 * An existing connection is closed first, and a failed close throws. If setting the transport
 * fails, the method returns false without throwing. If opening fails and retry is set, it restarts
 * the printer process, runs Init() and tries once more. If that open also fails, it calls Stop()
 * and throws DeviceNotStartedException.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows;
using FP3530;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;
using Microsoft.Win32;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    // ReSharper disable once InconsistentNaming
    internal sealed partial class DatecsCashRegister : ICashRegister
    {
        #region OpenDevice()
        /// <summary>
        /// The recursive call passes retry as false, so one call makes at most two open attempts.
        /// </summary>
        private bool OpenDevice(bool retry = true)
        {
            PluginContext.Log.InfoFormat($"{MethodBase.GetCurrentMethod().Name} :: started");

            // A live connection is closed before the transport is reconfigured, and a nonzero
            // close result stops the method here with an exception.
            if (_fP.connected_ToDevice)
            {
                if (_fP.CLOSE_CONNECTION() != 0) // PORT_OK  0
                {
                    PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: Error code - {(int)_fP.lastError_Code}, Error text - {_fP.lastError_Message}");
                    PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: ErrorEx code - {(int)_fP.lastError_Code}, ErrorEx text - {_fP.lastError_Message}");
                    throw new DeviceNotStartedException(Resource.ResourceManager.GetString("ConnectionFailedString", CultureInfo.CurrentCulture));
                }
            }

            bool connection;

            if (_isCom)
            {
                PluginContext.Log.Info($"{MethodBase.GetCurrentMethod().Name} :: Connecting by COM to {_comPort}, baud is {_baudRate}");

                _errorCode = _fP.set_TransportType((TTransportProtocol)1); // COM

                // A nonzero result leaves the driver code in _errorCode and returns false with no
                // log entry. The next step parses _comPort and _baudRate with int.Parse, which
                // throws FormatException on non-numeric text.
                if (_errorCode != 0)// PORT_OK  0
                {
                    return false;
                }

                // Connect to the device using RS232 driver
                _errorCode = _fP.set_RS232(int.Parse(_comPort), int.Parse(_baudRate));

                if (_errorCode != 0)// PORT_OK  0
                {
                    return false;
                }

                // Here true only means the transport is configured, and the open result below can
                // still turn it false.
                connection = true;
            }
            else
            {
                PluginContext.Log.Info($"{MethodBase.GetCurrentMethod().Name} :: Connecting by TCP/IP to {_ipAddress}:{_ipPort}");

                // Set the device transport protocol to TCP/IP
                _errorCode = _fP.set_TransportType((TTransportProtocol)2); // TCP/IP

                if (_errorCode != 0)// PORT_OK  0
                {
                    return false;
                }

                // Connect to the device using TCP/IP driver
                _errorCode = _fP.set_TCPIP(_ipAddress, (ushort)_ipPort);

                if (_errorCode != 0)// PORT_OK  0
                {
                    return false;
                }

                connection = true;
            }
  
            // Open connection
            _errorCode = _fP.OPEN_CONNECTION();
            if (_errorCode != 0)// PORT_OK  0
            {
                // Only one retry: the printer process is stopped, Init() makes a fresh object and
                // OpenDevice configures its transport before the second open attempt.
                if (retry)
                {
                    StopFiscalPrinterProcess();
                    Init();

                    // The second attempt's result is returned as is. Because retry is false there,
                    // another open failure reaches the throwing branch inside that call.
                    return OpenDevice(false);
                }

                // This line is reached only when the open fails and no retry is left.
                connection = false;
            }

            if (!connection)
            {
                PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: Connection failed.");
                PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: Error code - {(int)_fP.lastError_Code}, Error text - {_fP.lastError_Message}");
                PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} :: ErrorEx code - {(int)_fP.lastError_Code}, ErrorEx text - {_fP.lastError_Message}");
                // Stop() runs before the exception, so the caller gets the exception after the
                // device has been stopped.
                Stop();
                throw new DeviceNotStartedException(Resource.ResourceManager.GetString("ConnectionFailedString", CultureInfo.CurrentCulture));
            }
            
            // The interpolated string turns {{0}} and {{1}} into {0} and {1}, which InfoFormat
            // then fills with DeviceName and _deviceId.
            PluginContext.Log.InfoFormat($"{MethodBase.GetCurrentMethod().Name} :: Device: {{0}} ({{1}}) was opened", DeviceName, _deviceId);
            PluginContext.Log.Info($"{MethodBase.GetCurrentMethod().Name} :: finished.");
            
            // Every failure path has already returned false or thrown, so this returns true.
            return connection;
        }
        #endregion OpenDevice()
    }
}
