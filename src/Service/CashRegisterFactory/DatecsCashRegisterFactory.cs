/*
 * Builds Datecs cash register objects for the device framework. The constructor reads the default
 * device settings from the shared settings object once. Each Create call then writes the incoming
 * settings and device id into that same object before it constructs a register, which receives
 * only the id and the service provider.
 */
using System;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.Data.Device.Settings;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.CashRegisterFactory
{
    internal sealed class DatecsCashRegisterFactory : ICashRegisterFactory
    {
        public string                               FactoryCode => GlobalConst.NamePlugin;
        public string                               Description => GlobalConst.NamePlugin;
        public DeviceSettings                       DefaultDeviceSettings { get; private set; }


        private IServiceProvider                    _serviceProvider;
        private IDatecsCashRegisterSettings         _datecsCashRegisterSettings;

        public DatecsCashRegisterFactory(IServiceProvider serviceProvider, IDatecsCashRegisterSettings datecsCashRegisterSettings)
        {
            _serviceProvider = serviceProvider;
            _datecsCashRegisterSettings = datecsCashRegisterSettings;
            DefaultDeviceSettings = _datecsCashRegisterSettings.GetDefaultDeviceSettings();
        }

        public ICashRegister Create(Guid deviceId, Data.Device.Settings.CashRegisterSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // The settings object is shared state held since construction, and each call
            // overwrites it with the latest settings and device id. With two registers, the second
            // Create replaces what the first one wrote.
            _datecsCashRegisterSettings.Update(settings);
            _datecsCashRegisterSettings.UpdateDeviceId(deviceId);
            return new DatecsCashRegister(deviceId, _serviceProvider);
        }
    }
}
