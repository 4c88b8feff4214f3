/*
 * Exercises the plug-in and the devices its factory creates: plug-in start-up failure, the
 * settings form, device creation, start and stop over COM and TCP/IP, restarts after a settings
 * change, and opening a session. Faults come from static switches on CFD_BGR and from settings the
 * device cannot use. Each test then checks the State the device reports.
 */
using System;
using System.IO;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.DatecsCashRegisterPlugin;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.Exceptions;
using FP3530;
using Xunit;

namespace DatecsCashRegisterPlugin.Tests
{
    /// <summary>Plug-in start failure, settings form, device creation and life, open session.</summary>
    public class DeviceTests : TestHost
    {
        [Fact]
        public void StartFailureShowsAnErrorAndShutsThePluginDown()
        {
            var dataDirectory = Path.Combine(DataDirectory, "broken");
            Directory.CreateDirectory(dataDirectory);
            // The order storage's folder can't be made: a file stands in its place.
            File.WriteAllText(Path.Combine(dataDirectory, "Brarovo.Front.Api.DatecsCashRegisterPlugin"), "");
            // The plug-in reads its data folder from BRAROVO_DATA_DIR. The finally block puts the
            // shared folder back so later tests don't start in the broken one.
            Environment.SetEnvironmentVariable("BRAROVO_DATA_DIR", dataDirectory);
            try
            {
                // The host is created before the plug-in is built and disposed, and the asserts
                // then read the error message and the empty factory list from the host.
                var front = new FrontHost();
                new DatecsCashRegisterDriverPlugin().Dispose();

                Assert.Contains(front.Messages, m => m.StartsWith("[error]"));
                Assert.True(PluginContext.IsShutDown);
                Assert.Empty(front.CashRegisterFactories);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BRAROVO_DATA_DIR", DataDirectory);
            }
        }

        [Fact]
        public void SettingsFormOffersConnectionPortsPaymentTypesAndTaxes()
        {
            var settings = (CashRegisterSettings)Factory.DefaultDeviceSettings;

            Assert.Equal(new[] { "COM", "TCP/IP" }, Setting<DeviceCustomEnumSetting>(settings, "DeviceConnectionChoiceSetting").Values.Select(v => v.Name));
            Assert.Contains(Setting<DeviceCustomEnumSetting>(settings, "DatecsCashRegisteCOMBaudRate").Values, v => v.IsDefault);
            // Both sides are sorted, so only the set of seven names is checked, not their order on
            // the form.
            Assert.Equal(
                new[] { "DeviceConnectionChoiceSetting", "FullChequeSetting", "ComPortSetting", "DatecsCashRegisteCOMBaudRate", "DatecsCashIPAddress", "DatecsCashIPPort", "PrintGuestName" }.OrderBy(n => n),
                settings.Settings.Select(s => s.Name).OrderBy(n => n));
            Assert.All(settings.Settings, s => Assert.False(string.IsNullOrEmpty(s.Label)));
            // There is one payment type per PaymentMode name, in the enum's declared order.
            Assert.Equal(Enum.GetNames(typeof(PaymentMode)), settings.FiscalRegisterPaymentTypes.Select(p => p.Name));
            Assert.Equal(new[] { "А", "Б", "В", "Г" }, settings.FiscalRegisterTaxItems.Select(t => t.Name));
            Assert.Equal(42, settings.Font0Width.Value);
        }

        [Fact]
        public void CreateNeedsSettingsAndGivesTheDeviceItsId()
        {
            var deviceId = Guid.NewGuid();

            // Settings are required, and the id passed to Create becomes the device's DeviceId.
            Assert.Throws<ArgumentNullException>(() => Factory.Create(deviceId, null));
            Assert.Equal(deviceId, Factory.Create(deviceId, DeviceSettings()).DeviceId);
        }

        [Fact]
        public void DeviceStartsByComAndByTcpIpAndStops()
        {
            foreach (var connection in new[] { "COM", "TCP/IP" })
            {
                // Each connection kind must reach Work on start and Stopped after RemoveDevice.
                var device = StartDevice(DeviceSettings(connection));
                Assert.Equal(State.Work, device.GetDeviceInfo().State);

                device.RemoveDevice();
                Assert.Equal(State.Stopped, device.GetDeviceInfo().State);
            }
        }

        [Theory]
        [InlineData("COM", "ComPortSetting")]             // the port can't be set
        [InlineData("TCP/IP", "DatecsCashIPAddress")]     // the address can't be set
        [InlineData("TCP/IP", "DatecsCashIPPort")]        // the connection can't be opened, nor on the retry
        public void StartFailureLeavesTheDeviceFailed(string connection, string wrongSetting)
        {
            // "printer" is not an address, and the numeric settings are set to 0.
            var settings = DeviceSettings(connection, s =>
            {
                if (wrongSetting == "DatecsCashIPAddress") Setting<DeviceStringSetting>(s, wrongSetting).Value = "printer";
                else Setting<DeviceNumberSetting>(s, wrongSetting).Value = 0;
            });
            var device = Factory.Create(Guid.NewGuid(), settings);

            // Start throws, and the device ends Failed rather than Stopped.
            Assert.Throws<DeviceNotStartedException>(() => device.Start());
            Assert.Equal(State.Failed, device.GetDeviceInfo().State);
        }

        [Fact]
        public void StartFailsWhenTheComPortIsLeftEmpty()
        {
            var device = Factory.Create(Guid.NewGuid(), DeviceSettings("COM", s => Setting<DeviceNumberSetting>(s, "ComPortSetting").Value = null));

            Assert.Throws<DeviceNotStartedException>(() => device.Start());
        }

        [Fact]
        public void StartRetriesAnUnansweredOpenOverTheConfiguredConnection()
        {
            // One open goes unanswered, yet Start still reaches Work, so Start must open the
            // connection again.
            CFD_BGR.UnansweredOpens = 1;

            Assert.Equal(State.Work, StartDevice().GetDeviceInfo().State);
        }

        [Fact]
        public void StopRetriesClosingAnUnpluggedDeviceOnceAndLeavesItOffline()
        {
            var device = StartDevice();
            // Unplugged is static, so the finally block clears it for the other tests whatever
            // Stop does.
            CFD_BGR.Unplugged = true;
            try
            {
                device.Stop();
            }
            finally
            {
                CFD_BGR.Unplugged = false;
            }

            // Stop does not throw, and the device ends Offline.
            Assert.Equal(State.Offline, device.GetDeviceInfo().State);
        }

        [Fact]
        public void SetupRestartsOnlyWhenAConnectionSettingChanged()
        {
            var device = StartDevice();

            // Autorun is on, but only FullChequeSetting changed and no connection setting differs,
            // so the device keeps working without a restart.
            device.Setup(DeviceSettings(edit: s => { s.Autorun = true; Setting<DeviceBooleanSetting>(s, "FullChequeSetting").Value = true; }));
            Assert.Equal(State.Work, device.GetDeviceInfo().State);

            device.Setup(DeviceSettings(edit: s => Setting<DeviceStringSetting>(s, "DatecsCashIPAddress").Value = "printer"));
            Assert.Equal(State.Work, device.GetDeviceInfo().State); // no autorun: no restart

            // Autorun is on and the address changed, so a restart is attempted. It fails on
            // "another printer", throws, and leaves the device Failed.
            Assert.Throws<DeviceNotStartedException>(() =>
                device.Setup(DeviceSettings(edit: s => { s.Autorun = true; Setting<DeviceStringSetting>(s, "DatecsCashIPAddress").Value = "another printer"; })));
            Assert.Equal(State.Failed, device.GetDeviceInfo().State);
        }

        [Fact]
        public void OpenSessionCancelsAReceiptLeftOpen()
        {
            var device = StartDevice();
            // A second CFD_BGR connection opens a receipt directly, and ReceiptOpen must return 0.
            // DoOpenSession is then expected to cancel that receipt.
            var printer = new CFD_BGR();
            printer.set_TransportType(TTransportProtocol.TCPIP);
            printer.set_TCPIP("127.0.0.1", 4999);
            printer.OPEN_CONNECTION();
            string all = "", fiscal = "";
            Assert.Equal(0, ExecuteReceiptFiscal.ReceiptOpen(printer, "1", "0000", "1", "", ref all, ref fiscal));

            device.DoOpenSession(new OpenSessionTask(), null, View);

            Assert.Contains("RECEIPT CANCELLED", Paper());
        }
    }
}
