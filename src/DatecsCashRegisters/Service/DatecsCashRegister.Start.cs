/*
 * Prints single sale lines and manages the device lifecycle for the Datecs printer.
 * PrintReceiptLine is where both sales paths end: it either sends a plain sale command or hands
 * off to SetDiscountOrIncrease. Start initializes and opens the device and sets _state, which
 * GetDeviceInfo reports. Stop is called when the device is removed and on every start failure, and
 * Setup restarts the device only when the changed settings require it.
 */
namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Linq.Expressions;
    using Brarovo.Front.Api.Data.Device;
    using Brarovo.Front.Api.Data.Device.Settings;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
    using Brarovo.Front.Api.Devices;
    using Brarovo.Front.Api.Exceptions;
    using DatecsCashRegisterPlugin.Interface;
    using Brarovo.Front.Api.UI;

    /// <summary>
    /// Фискальный принтер Datecs, реализующий интерфейс ICashRegister.
    /// </summary>
    internal sealed partial class DatecsCashRegister : ICashRegister
    {
		/// <summary>
		/// Both sale commands take the product name as a first and second part, so the name is
		/// split first. A discount or increase counts only when it is non-null and positive; a null
		/// compares false and is passed on as 0. Example: no prepayment, discount 0 and increase
		/// null send a plain Sale.
		/// </summary>
		private void PrintReceiptLine(string nameProduct, decimal resultSum, decimal? discountSum, decimal? increaseSum, string taxGroup, string singlePrice, string quantity, ref decimal prepaymentSum)
		{
			this._log.StartMethod();

			nameProduct.SplitWord(true, out var firstPartName, out var secondPartName);

			if((prepaymentSum != decimal.Zero) || (discountSum > 0) || (increaseSum>0))
			{

				this.SetDiscountOrIncrease(resultSum, increaseSum ?? 0, discountSum ?? 0, taxGroup, singlePrice, quantity, firstPartName, secondPartName, ref prepaymentSum);
			}
			else
			{
				FiscalCommand(() => ExecuteReceipt.Sale(_fP, firstPartName, secondPartName, taxGroup, singlePrice, quantity));
			}

			this._log.FinishMethod();
		}

        #region Implementation of IDevice

        /// <summary>
        /// Фискальный регистратор был удален.
        /// </summary>
        public void RemoveDevice()
        {
            PluginContext.Log.InfoFormat(string.Format("{0} :: Device: {{0}} ({{1}}) was removed.", MethodBase.GetCurrentMethod().Name), DeviceName, _deviceId);
            Stop();
        }

        /// <summary>
        /// Вызывается при настройке устройства.
        /// </summary>
        public void Setup(DeviceSettings newSettings)
        {
            _log.StartMethod();

            // RestartRequired has to see the old settings, so it is evaluated before Update
            // overwrites them.
            bool restartRequired = _datecsCashRegisterSettings.RestartRequired(newSettings);

            _datecsCashRegisterSettings.Update(newSettings);

            if(restartRequired)
            {
                Stop();
                // A restart is Stop followed by Start. If Start throws, InitCashRegisterInfo below
                // is not reached.
                Start();
            }
            // InitCashRegisterInfo runs after every successful setup, whether or not a restart
            // took place.
            InitCashRegisterInfo();

            _log.FinishMethod("New datecsCashRegisterSettings is", _datecsCashRegisterSettings, "Setup");
        }

        /// <summary>
        /// Старт поддержки устройства.
        /// </summary>
        public void Start()
        {
            PluginHelpers.Debug
            (
                PluginContext.Log,
                MethodBase.GetCurrentMethod().Name + " :: started."
            );

            // _state stays Unknown until the checks below finish, and becomes Work only on
            // success.
            _state = State.Unknown;

			try
			{
                // Init, OpenDevice and the connection check all run inside this try, so an
                // exception from any of them goes to one of the catch blocks below.
                Init();

                var isOpen = OpenDevice();

				// The start fails if the device did not open or if
				// checkDeviceStatusOnCheckConnection is false.
				if (!_fP.checkDeviceStatusOnCheckConnection || !isOpen)
				{
					PluginContext.Log.InfoFormat(string.Format("{0} :: Device: {1} ({2}) wasn't started.", MethodBase.GetCurrentMethod().Name, this.DeviceName, this.DeviceId));

					PluginContext.Log.Error(string.Format("{0} :: Error code - {1}, Error text - {2}", MethodBase.GetCurrentMethod().Name, (int)_fP.lastError_Code, (object)_fP.lastError_Message));
					PluginContext.Log.Error(string.Format("{0} :: ErrorEx code - {1}, ErrorEx text - {2}", MethodBase.GetCurrentMethod().Name, (int)_fP.lastError_Code, (object)_fP.lastError_Message));

					_state = State.Fault;
					Stop();
					throw new DeviceNotStartedException(Resource.ConnectionFailedString);
				}

                _state = State.Work;

                PluginContext.Log.Info(string.Format("{0} :: Device: {1} ({2}) was started", MethodBase.GetCurrentMethod().Name, DeviceName, DeviceId));
            }
            catch (DeviceException ex)
			{
				PluginContext.Log.Error(string.Format("{0}: {1} ({2}) was stopped, because printer couldn't be open.", MethodBase.GetCurrentMethod().Name, this.DeviceName, this.DeviceId));

				if (_fP != null)
				{
					PluginContext.Log.Error(string.Format("{0} :: Error code - {1}, Error text - {2}", MethodBase.GetCurrentMethod().Name, (int)_fP?.lastError_Code, (object)_fP?.lastError_Message));
					PluginContext.Log.Error(string.Format("{0} :: ErrorEx code - {1}, ErrorEx text - {2}", MethodBase.GetCurrentMethod().Name, (int)_fP?.lastError_Code, (object)_fP?.lastError_Message));
				}

				PluginContext.Log.Error(ex.Message ?? "");
				// _state becomes Failed and Stop is called. The original exception is replaced by
				// DeviceNotStartedException with ConnectionFailedString, and only its message is
				// logged.
				_state = State.Failed;
				Stop();
				throw new DeviceNotStartedException(Resource.ConnectionFailedString);
			}
			catch (Exception exception)
			{
				PluginContext.Log.Error(string.Format("{0}: {1} ({2}) internal error.", MethodBase.GetCurrentMethod().Name, DeviceName, DeviceId));
				PluginContext.Log.Error(exception.Message ?? "");
				_state = State.Failed;
				Stop();
				throw new DeviceNotStartedException(Resource.ConnectionFailedString);
			}
		}
		#endregion
	}
}
