/*
 * Exposes the fiscal printer's settings as typed device settings, among them the connection
 * choice, COM port and baud rate, IP address and port, and two boolean options, along with the
 * device id. Implementations also report whether new settings need a restart, apply settings,
 * change the id and build the defaults.
 */
using System;
using Brarovo.Front.Api.Data.Device.Settings;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface
{
    /// <summary>
    /// Настройки фискального регистратора
    /// </summary>
    internal interface IDatecsCashRegisterSettings
    {
        DeviceSettings DeviceSettings { get; }

        Guid DeviceId { get; }

        DeviceCustomEnumSetting DeviceConnectionChoiceSetting { get; }

        DeviceBooleanSetting FullChequeSetting { get; }

        DeviceNumberSetting ComPortSetting { get; }

        DeviceCustomEnumSetting DatecsCashRegisteCOMBaudRate { get; }

        DeviceStringSetting DatecsCashIPAddress { get; }

        DeviceNumberSetting DatecsCashIPPort { get; }

        DeviceBooleanSetting PrintGuestName { get; }

        bool RestartRequired(DeviceSettings deviceSettings);

        void Update(DeviceSettings settings);

        void UpdateDeviceId(Guid newDeviceId);

        CashRegisterSettings GetDefaultDeviceSettings();
    }
}
