/*
 * Holds the settings of a Datecs cash register device and reports when a change to them needs the
 * device restarted. The public static fields are the default setting objects, and
 * GetDefaultDeviceSettings collects them by reflection into a CashRegisterSettings, adding font
 * width, OFD version, payment types and taxes. Each typed property then finds its setting by name
 * in whatever DeviceSettings the instance holds now, whether the defaults or a set passed to
 * Update. RestartRequired wraps the incoming settings in a second, log-free instance and compares
 * the connection values one by one.
 */
namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.CashRegisterFactory
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;

    using Data.Device.Results;
    using Data.Device.Settings;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
    using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

    using Enums;
    using Extensions;

    internal sealed class DatecsCashRegisterSettings : IDatecsCashRegisterSettings
    {
        /// <summary>
        /// Taken from the plugin context by the public constructor; the private constructor leaves
        /// it null, so that instance is only read, never logged through.
        /// </summary>
        readonly ILog _log;

        #region static field

        /// <summary>
        /// The chosen connection is the value whose IsDefault is true (COM here), which is what
        /// RestartRequired reads. Each Label in these static fields is looked up once, when the
        /// type is initialized, with the culture current at that moment.
        /// </summary>
        public static readonly DeviceCustomEnumSetting DefaultDeviceConnectionChoiceSetting = new DeviceCustomEnumSetting
                                                                                              {
                                                                                                  Name = "DeviceConnectionChoiceSetting",
                                                                                                  Label = Resource.ResourceManager.GetString("ConnectionTypeString", CultureInfo.CurrentCulture),
                                                                                                  IsList = false,
                                                                                                  Values = new List<DeviceCustomEnumSettingValue>
                                                                                                           {
                                                                                                               new DeviceCustomEnumSettingValue { Name = "COM", IsDefault = true, Label = "COM" },
                                                                                                               new DeviceCustomEnumSettingValue { Name = "TCP/IP", IsDefault = false, Label = "TCP/IP" }
                                                                                                           }
                                                                                              };

        public static readonly DeviceBooleanSetting DefaultFullChequeSetting = new DeviceBooleanSetting
                                                                               {
                                                                                   Name = "FullChequeSetting",
                                                                                   Value = false,
                                                                                   Label = Resource.FullCheque
                                                                               };

        /// <summary>
        /// Accepts whole numbers 0 through 99.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultComPortSetting = new DeviceNumberSetting
                                                                            {
                                                                                Name = "ComPortSetting",
                                                                                Label = Resource.ResourceManager.GetString("COMPortNumberString", CultureInfo.CurrentCulture),
                                                                                MinValue = 0,
                                                                                MaxValue = 99,
                                                                                SettingKind = DeviceNumberSettingKind.Integer
                                                                            };

        /// <summary>
        /// The Name must match the string used by the DatecsCashRegisteCOMBaudRate property,
        /// spelling included, or that property returns null.
        /// </summary>
        public static readonly DeviceCustomEnumSetting DefaultListCOMBaudRate = new DeviceCustomEnumSetting
                                                                               {
                                                                                   Name = "DatecsCashRegisteCOMBaudRate",
                                                                                   Label = Resource.ResourceManager.GetString("BaudRateString", CultureInfo.CurrentCulture),
                                                                                   IsList = true,
                                                                                   Values = PluginHelpers.GetBaudrates()
                                                                               };

        /// <summary>
        /// Starts empty and allows at most 50 characters.
        /// </summary>
        public static readonly DeviceStringSetting DefaultDatecsCashIPAddressSetting = new DeviceStringSetting
                                                                                        {
                                                                                            Name = "DatecsCashIPAddress",
                                                                                            Label = Resource.ResourceManager.GetString("IPAddressString", CultureInfo.CurrentCulture),
                                                                                            Value = "",
                                                                                            MaxLength = 50,
                                                                                        };

        /// <summary>
        /// Range 0 through 65535, the full TCP port range.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultDatecsCashIPPortSetting = new DeviceNumberSetting
                                                                                     {
                                                                                         Name = "DatecsCashIPPort",
                                                                                         Label = Resource.ResourceManager.GetString("IPPortString", CultureInfo.CurrentCulture),
                                                                                         MinValue = 0,
                                                                                         MaxValue = 65535,
                                                                                         SettingKind = DeviceNumberSettingKind.Integer
                                                                                     };

        #endregion

        /// <summary>
        /// Although outside the region, this is still a public static field, so the reflection in
        /// GetDefaultDeviceSettings picks it up with the others.
        /// </summary>
        public static readonly DeviceBooleanSetting DefaultPrintGuestName = new DeviceBooleanSetting
        {
            Name = "PrintGuestName",
            Label = Resource.PrintGuestName,
            Value = false
        };

        /// <summary>
        /// Replaced as a whole by Update; every setting property reads from the instance held here
        /// at the moment of the call.
        /// </summary>
        public DeviceSettings DeviceSettings { get; private set; }

        public Guid DeviceId { get; private set; }

        /// <summary>
        /// Returns the new settings' Autorun flag as soon as one connection value differs, and
        /// false when none does. For example, going from COM to TCP/IP with Autorun true gives
        /// true, and with Autorun false gives false. Changes to FullChequeSetting or PrintGuestName
        /// are not compared, so they never ask for a restart.
        /// </summary>
        public bool RestartRequired(DeviceSettings deviceSettings)
        {
            // The private constructor wraps the incoming settings without copying them, so the
            // same named-lookup properties can be used on both sides.
            DatecsCashRegisterSettings newSettings = new DatecsCashRegisterSettings(deviceSettings);

            // A null Values list, or one with no IsDefault entry, becomes an empty string, so two
            // such lists compare as equal.
            string oldConnWith = DeviceConnectionChoiceSetting.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? 
                string.Empty;
            string newConnWith = newSettings.DeviceConnectionChoiceSetting.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? 
                string.Empty;
            if (oldConnWith != newConnWith)
            {
                return newSettings.DeviceSettings.Autorun;
            }

            string oldConnComSpeed = DatecsCashRegisteCOMBaudRate.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? 
                string.Empty;
            string newConnComSpeed = newSettings.DatecsCashRegisteCOMBaudRate.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? 
                string.Empty;
            if (oldConnComSpeed != newConnComSpeed)
            {
                return newSettings.DeviceSettings.Autorun;
            }

            // Compared by Value directly, so a settings list without these entries makes the
            // property null and this access throws.
            if (ComPortSetting.Value != newSettings.ComPortSetting.Value)
            {
                return newSettings.DeviceSettings.Autorun;
            }

            if (DatecsCashIPAddress.Value != newSettings.DatecsCashIPAddress.Value)
            {
                return newSettings.DeviceSettings.Autorun;
            }
            if (DatecsCashIPPort.Value != newSettings.DatecsCashIPPort.Value)
            {
                return newSettings.DeviceSettings.Autorun;
            }

            return false;
        }


        /// <summary>
        /// Begins with the defaults until Update supplies saved settings.
        /// </summary>
        public DatecsCashRegisterSettings(IPluginContextWrapper pluginContext)
        {
            DeviceSettings = GetDefaultDeviceSettings();
            _log = pluginContext.Log;
        }

        /// <summary>
        /// Stores the reference that is passed in; later reads through the properties see any
        /// changes made to that object.
        /// </summary>
        public void Update(DeviceSettings settings)
        {
            _log.StartMethod("settings is", settings);

            DeviceSettings = settings;

            _log.FinishMethod();
        }

        public void UpdateDeviceId(Guid newDeviceId)
        {
            _log.StartMethod("newDeviceId is", newDeviceId);

            DeviceId = newDeviceId;

            _log.FinishMethod();
        }

        public CashRegisterSettings GetDefaultDeviceSettings()
        {
            const int DefaultFont0Width = 42;
            const int MaxFont0Width = 100;
            const int MinFont0Width = 10;

            // Settings holds the static instances themselves rather than copies, so a change to
            // one of them reaches every instance built from these defaults. Every public static
            // field must be a DeviceSetting, or the cast in Select throws InvalidCastException.
            var result = new CashRegisterSettings
            {
                FactoryCode = GlobalConst.NamePlugin,
                Description = GlobalConst.NamePlugin,
                FriendlyName = GlobalConst.NamePlugin,
                Settings = typeof(DatecsCashRegisterSettings)
                    .GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Select(info => (DeviceSetting)info.GetValue(null))
                    .ToList(),

                Font0Width = new DeviceNumberSetting
                {
                    Name = "Font0Width",
                    Value = DefaultFont0Width,
                    Label = Resource.ResourceManager.GetString("SymbolsPerRowString", CultureInfo.CurrentCulture),
                    MaxValue = MaxFont0Width,
                    MinValue = MinFont0Width,
                    SettingKind = DeviceNumberSettingKind.Integer
                },
                OfdProtocolVersion = new DeviceCustomEnumSetting
                {
                    Name = "OfdProtocolVersion",
                    Label = Resource.ResourceManager.GetString("OfdString", CultureInfo.CurrentCulture),
                    Values = new List<DeviceCustomEnumSettingValue>
                    {
                        new DeviceCustomEnumSettingValue
                        {
                            Name = "",
                            IsDefault = true,
                            Label = Resource.ResourceManager.GetString("OfdString", CultureInfo.CurrentCulture),
                        }
                    }
                }
            };

            // Both lists are built anew on each call, so each result gets its own lists.
            result.FiscalRegisterPaymentTypes = GetPaymentTypes();
            result.FiscalRegisterTaxItems = GetTaxes();

            return result;
        }

        #region property

        public DeviceCustomEnumSetting DeviceConnectionChoiceSetting => GetSetting<DeviceCustomEnumSetting>("DeviceConnectionChoiceSetting");

        public DeviceBooleanSetting FullChequeSetting => GetSetting<DeviceBooleanSetting>("FullChequeSetting");

        public DeviceNumberSetting ComPortSetting => GetSetting<DeviceNumberSetting>("ComPortSetting");

        public DeviceCustomEnumSetting DatecsCashRegisteCOMBaudRate => GetSetting<DeviceCustomEnumSetting>("DatecsCashRegisteCOMBaudRate");

        public DeviceStringSetting DatecsCashIPAddress => GetSetting<DeviceStringSetting>("DatecsCashIPAddress");

        public DeviceNumberSetting DatecsCashIPPort => GetSetting<DeviceNumberSetting>("DatecsCashIPPort");

        public DeviceBooleanSetting PrintGuestName => GetSetting<DeviceBooleanSetting>("PrintGuestName");

        #endregion

        #region private method

        /// <summary>
        /// Used only by RestartRequired to read another settings set through the same properties;
        /// with no log, Update and UpdateDeviceId would fail here.
        /// </summary>
        private DatecsCashRegisterSettings(DeviceSettings deviceSettings)
        {
            _log = null;
            DeviceSettings = deviceSettings;
        }

        /// <summary>
        /// Makes one entry for each name of PaymentMode. The Id is the underlying number as text
        /// and the Name is the enum text, so a member named X with value 2 gives Id "2" and Name
        /// "X".
        /// </summary>
        private List<FiscalRegisterPaymentType> GetPaymentTypes()
        {
            var paymentTypes = new List<FiscalRegisterPaymentType>();

            foreach (var enumName in Enum.GetNames(typeof(PaymentMode)))
            {
                // Parsing a name that Enum.GetNames returned always succeeds, so the result is not
                // checked.
                Enum.TryParse(enumName, out PaymentMode mode);

                paymentTypes.Add(
                    new FiscalRegisterPaymentType
                    {
                        Id = ((int)mode).ToString(),
                        Name = mode.ToString()
                    });
            }

            return paymentTypes;
        }

        private List<FiscalRegisterTaxItem> GetTaxes()
        {
            // A fixed list of four tax items, with the capacity set to that count.
            return new List<FiscalRegisterTaxItem>(4)
            {
                new FiscalRegisterTaxItem("A", true, false, 0, "А"),
                new FiscalRegisterTaxItem("Б", true, false, 20, "Б"),
                new FiscalRegisterTaxItem("В", true, false, 20, "В"),
                new FiscalRegisterTaxItem("Г", true, false, 9, "Г")
            };
        }

        /// <summary>
        /// Returns null when no setting has the name, and throws InvalidCastException when the
        /// named setting is of another type than T.
        /// </summary>
        private T GetSetting<T>(string name) where T : DeviceSetting
        {
            return (T)DeviceSettings.Settings.FirstOrDefault(setting => setting.Name == name);
        }

        #endregion
    }
}
