/*
 * Reads the connection settings into fields and creates the device object. Baud rate and
 * COM-or-TCP choice come from each list's first default entry; port, IP address and IP port from
 * their settings. The device type is taken from a stub loadable by name, or else from the COM
 * ProgID. OpenDevice calls Init again on its retry, so it must work more than once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;
using System.Net.Sockets;
using System.Text;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    #region Документация
    /**Reference  URL: ftp://sftp.datecs.bg/1000_SDK/DP_FP/DEVELOPMENT_ENVIRONMENT/Documentation/FP3530.htm**/
    #endregion
    internal sealed partial class DatecsCashRegister : ICashRegister
    {
        private void Init()
        {
            // Null when the list is null or has no default entry. OpenDevice's int.Parse then
            // throws on the COM path.
            _baudRate = _datecsCashRegisterSettings.DatecsCashRegisteCOMBaudRate.Values
                ?.Where(x => x.IsDefault)
                .FirstOrDefault()?.Label;

            // Without a default entry this is false, so the device connects by TCP/IP.
            _isCom = _datecsCashRegisterSettings.DeviceConnectionChoiceSetting.Values
                ?.Where(x => x.IsDefault)
                .FirstOrDefault()?.Name == "COM";

            _comPort = _datecsCashRegisterSettings.ComPortSetting.Value.ToString();
            _ipAddress = _datecsCashRegisterSettings.DatecsCashIPAddress.Value;
            // An empty port setting becomes 0.
            _ipPort = (int)_datecsCashRegisterSettings.DatecsCashIPPort.Value.GetValueOrDefault();

            // If neither type resolves, CreateInstance gets null and throws. That lands in this
            // catch like any other creation error.
            try
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                _fPType = Type.GetType("FP3530.CFD_BGR, FP3530.Stub") ?? Type.GetTypeFromProgID(_progID);
                _fP = Activator.CreateInstance(_fPType);
            }
            catch (Exception ex)
            {
                // State is set to Failed before throwing, so the device reports a failed state
                // afterwards.
                _state = State.Failed;
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " ::", ex);
                throw new Exceptions.DeviceException(Resources.Resource.ResourceManager.GetString("COMObjectNotFoundString", CultureInfo.CurrentCulture));
            }
        }
    }
}
