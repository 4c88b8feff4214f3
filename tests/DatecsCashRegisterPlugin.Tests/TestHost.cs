/*
 * Base class that gives each test a new front host and plug-in over a per-process data directory,
 * with helpers to build device settings, start a device, build cheques and read the printed paper.
 * xUnit creates a new instance for each test, so the constructor and Dispose frame every test;
 * parallel runs are disabled because the data directory, the paper file and the static Settings
 * are shared. Paper is read from a byte offset saved by MarkPaper, which the constructor and
 * StartDevice call so setup output is not seen by the tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.DatecsCashRegisterPlugin;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Properties;
using Brarovo.Front.Api.Devices;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DatecsCashRegisterPlugin.Tests
{
    /// <summary>
    /// The front as the tests drive it: the front stand-in, the plug-in it started, the factory the
    /// plug-in registered and the printer stand-in's paper.
    /// </summary>
    public abstract class TestHost : IDisposable
    {
        /// <summary>
        /// The process id keeps separate test runs from sharing a database or paper file.
        /// </summary>
        protected static readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "datecs-plugin-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);

        protected readonly FrontHost Front;
        protected readonly DatecsCashRegisterDriverPlugin Plugin;
        protected readonly ICashRegisterFactory Factory;
        protected readonly ScriptedViewManager View = new ScriptedViewManager();
        private long _paperMark;

        protected TestHost()
        {
            // The variable is set before the front and the plug-in are created.
            Environment.SetEnvironmentVariable("BRAROVO_DATA_DIR", DataDirectory);
            Front = new FrontHost();
            Plugin = new DatecsCashRegisterDriverPlugin();
            // Single fails unless the plug-in registered exactly one factory when it was
            // constructed.
            Factory = Front.CashRegisterFactories.Single();
            MarkPaper();
        }

        public virtual void Dispose()
        {
            // The setting is static, so it is reset here or the next test would start with
            // invoices on.
            Settings.Default["FiscalInvoices"] = false;
            Plugin.Dispose();
        }

        /// <summary>The factory's settings form as the front stores it after the user filled it in.</summary>
        protected CashRegisterSettings DeviceSettings(string connection = "TCP/IP", Action<CashRegisterSettings> edit = null)
        {
            // Round-tripping the defaults through JSON with type names makes a separate copy that
            // keeps each setting's concrete type, so edits do not change the factory's defaults.
            var json = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            var settings = JsonConvert.DeserializeObject<CashRegisterSettings>(JsonConvert.SerializeObject(Factory.DefaultDeviceSettings, json), json);
            // Only the connection whose name matches is marked as default, so the others are
            // cleared.
            Setting<DeviceCustomEnumSetting>(settings, "DeviceConnectionChoiceSetting").Values.ForEach(v => v.IsDefault = v.Name == connection);
            Setting<DeviceStringSetting>(settings, "DatecsCashIPAddress").Value = "127.0.0.1";
            Setting<DeviceNumberSetting>(settings, "DatecsCashIPPort").Value = 4999;
            Setting<DeviceNumberSetting>(settings, "ComPortSetting").Value = 3;
            edit?.Invoke(settings);
            return settings;
        }

        /// <summary>
        /// Single throws if the name is missing or repeated, and the cast throws if the setting has
        /// another type.
        /// </summary>
        protected static T Setting<T>(DeviceSettings settings, string name) where T : DeviceSetting =>
            (T)settings.Settings.Single(s => s.Name == name);

        protected ICashRegister StartDevice(CashRegisterSettings settings = null, bool printOrderNumber = false)
        {
            var deviceId = Guid.NewGuid();
            // The front is told about the register, with its PrintOrderNumber flag, before the
            // device is created.
            Front.CashRegisters[deviceId] = new CashRegisterInfo { Id = deviceId, PrintOrderNumber = printOrderNumber };
            var device = Factory.Create(deviceId, settings ?? DeviceSettings());
            device.Start();
            // A session is opened so the device is ready for cheques and reports, and the mark
            // skips its printout.
            device.DoOpenSession(new OpenSessionTask(), null, View);
            MarkPaper();
            return device;
        }

        /// <summary>A cheque task for a new order that the front knows.</summary>
        protected ChequeTask Cheque(params ChequeSale[] sales)
        {
            var order = new Order();
            Front.Orders[order.Id] = order;
            // Every cheque gets order number 7 and the same opening time, with a new front order
            // each time.
            var task = new ChequeTask { OrderId = order.Id, OrderNumber = 7, CashierName = "Anna", OpenTime = new DateTime(2026, 12, 18, 10, 30, 0) };
            task.Sales.AddRange(sales);
            return task;
        }

        /// <summary>
        /// Sum is amount times price, and the tax id defaults to the first group.
        /// </summary>
        protected static ChequeSale Sale(string name, decimal amount, decimal price, string taxId = "Б") =>
            new ChequeSale { Name = name, Amount = amount, Price = price, Sum = amount * price, TaxId = taxId, ProductId = Guid.NewGuid() };

        protected static ChequeTask PaidCash(ChequeTask task)
        {
            // One cash payment covers the sales total minus any prepayment, and a sale with no Sum
            // counts as 0.
            task.CashPayments.Add(new ChequeCashPayment { Sum = task.Sales.Sum(s => s.Sum ?? 0) - task.PrepaymentSum, PaymentRegisterId = "0" });
            return task;
        }

        /// <summary>
        /// The mark is the paper file's length in bytes, or 0 before anything has been printed.
        /// </summary>
        protected void MarkPaper() => _paperMark = File.Exists(PaperFile) ? new FileInfo(PaperFile).Length : 0;

        /// <summary>What the printer stand-in printed since the last mark.</summary>
        protected string Paper()
        {
            if (!File.Exists(PaperFile)) return "";
            using (var stream = File.OpenRead(PaperFile))
            {
                // Reading starts at the byte offset of the last mark, so only newer output is
                // returned.
                stream.Seek(_paperMark, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        /// <summary>
        /// Carriage returns are removed so whole-line comparisons work with either line ending.
        /// </summary>
        protected static string[] Lines(string paper) => paper.Replace("\r", "").Split('\n');

        /// <summary>A paper row with the left text, spaces, then the right text at the end.</summary>
        protected static void AssertRow(string paper, string left, string right) =>
            Assert.Matches("(?m)^" + Regex.Escape(left) + " +" + Regex.Escape(right) + "\r?$", paper);

        private static string PaperFile => Path.Combine(DataDirectory, "FP3530-paper.txt");
    }
}
