// The example host: does the front program's part and no more. It starts the plug-in as the front
// does (once the plug-in's licence module is granted), takes the cash-register factory the plug-in
// registered, and drives one device over the printer stand-in.
using System;
using System.IO;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.DatecsCashRegisterPlugin;

namespace Example
{
    /// <summary>
    /// Plays the front's part for one device: settings, start, session, a cheque, an X report and
    /// shutdown.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            var front = new FrontHost();
            var viewManager = new ScriptedViewManager();
            var plugin = new DatecsCashRegisterDriverPlugin();

            // Single() throws unless exactly one cash-register factory is registered once the
            // plug-in exists.
            var factory = front.CashRegisterFactories.Single();
            Console.WriteLine($"EXAMPLE| registered cash-register factory: {factory.FactoryCode}");

            var settings = (CashRegisterSettings)factory.DefaultDeviceSettings;
            var connection = (DeviceCustomEnumSetting)settings.Settings.Single(s => s.Name == "DeviceConnectionChoiceSetting");
            // Clears IsDefault on every value except "TCP/IP". Init treats the connection as COM
            // only when the first default value is named "COM", so this selects the TCP/IP branch.
            connection.Values.ForEach(v => v.IsDefault = v.Name == "TCP/IP");
            ((DeviceStringSetting)settings.Settings.Single(s => s.Name == "DatecsCashIPAddress")).Value = "127.0.0.1";
            ((DeviceNumberSetting)settings.Settings.Single(s => s.Name == "DatecsCashIPPort")).Value = 4999;

            var deviceId = Guid.NewGuid();
            front.CashRegisters[deviceId] = new CashRegisterInfo { Id = deviceId };
            var device = factory.Create(deviceId, settings);
            device.Start();
            Console.WriteLine($"EXAMPLE| device started by TCP/IP at 127.0.0.1:4999: {(device.GetDeviceInfo().State == State.Work ? "working" : "not working")}");
            device.DoOpenSession(new OpenSessionTask(), null, viewManager);

            var order = new Order();
            // The cheque refers to this order by OrderId, and the front is passed to DoCheque as
            // the operation service.
            front.Orders[order.Id] = order;
            // The sums balance: 2 × 2.50 = 5.00 and 1 × 6.40 = 6.40, total 11.40, paid as 5.00
            // cash plus 6.40 card. With two sales, IsFiscalOperation is true and the cheque
            // prints.
            var cheque = new ChequeTask
            {
                OrderId = order.Id,
                OrderNumber = 1,
                CashierName = "Cashier",
                Sales =
                {
                    new ChequeSale { Name = "Espresso", Amount = 2, Price = 2.50m, Sum = 5.00m, TaxId = "Б" },
                    new ChequeSale { Name = "Cheesecake", Amount = 1, Price = 6.40m, Sum = 6.40m, TaxId = "Б" }
                },
                CashPayments = { new ChequeCashPayment { Sum = 5.00m, PaymentRegisterId = "0" } },
                CardPayments = { new ChequeCardPayment { Sum = 6.40m, PaymentRegisterId = "1" } }
            };
            // A fresh operation context holds no earlier success, so the cheque is not skipped as
            // already done.
            var result = device.DoCheque(cheque, viewManager, new OperationDataContext(), front);
            Console.WriteLine($"EXAMPLE| cheque printed: document {result.DocumentNumber}, cash {result.CashSum}, total income {result.TotalIncomeSum}");

            result = device.DoXReport(new XReportTask(), null, viewManager);
            Console.WriteLine($"EXAMPLE| X report printed: document {result.DocumentNumber}");

            device.Stop();
            // The count is read after Dispose to show whether the registration outlives the
            // plug-in.
            plugin.Dispose();
            Console.WriteLine($"EXAMPLE| plug-in disposed, factories still registered: {front.CashRegisterFactories.Count}");
            Console.WriteLine($"EXAMPLE| the front's log is {Path.Combine(front.DataDirectory, "front.log")}");
            Console.WriteLine($"EXAMPLE| the printer's paper is in {Path.Combine(front.DataDirectory, "FP3530-paper.txt")}");
            return 0;
        }
    }
}
