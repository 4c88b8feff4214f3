/*
 * Covers the register operations outside sales: cash in and out, X and Z reports, register data
 * and status, the drawer, the service printouts, the copy button on closed orders and the external
 * driver factory's choice of driver. Each test starts a device through TestHost, then checks the
 * data objects the device returns or the paper printed since the last mark.
 */
using System;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.DatecsCashRegisterPlugin;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Properties;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.Exceptions;
using Xunit;

namespace DatecsCashRegisterPlugin.Tests
{
    /// <summary>Pay in/out, reports, register data, service commands, copies, driver factory.</summary>
    public class OperationsTests : TestHost
    {
        [Fact]
        public void PayInAndPayOutMoveTheCash()
        {
            var device = StartDevice();
            // The starting cash is read first so the checks below are relative to it.
            var before = device.GetCashRegisterData().CashSum;

            Assert.Equal(before + 20.5m, device.DoPayIn(new PayInTask { Sum = 20.5m }, null, View).CashSum);
            // 20.5 paid in and then 5 paid out leaves the cash 15.5 above where it started.
            Assert.Equal(before + 15.5m, device.DoPayOut(new PayOutTask { Sum = 5m }, null, View).CashSum);
            Assert.Contains("SERVICE OUT", Paper());

            // The printer refuses to pay out more than it holds; the plug-in reports the device's error.
            var error = Assert.Throws<PaymentActionFailedException>(() => device.DoPayOut(new PayOutTask { Sum = 1000000m }, null, View));
            // The message carries the device's error name rather than the plug-in's own text.
            Assert.Contains("NotEnoughCash", error.Message);
        }

        [Fact]
        public void XReportPrintsAndZReportClearsTheDay()
        {
            var device = StartDevice();
            var cheque = device.DoCheque(PaidCash(Cheque(Sale("Tea", 1, 3m))), View, new OperationDataContext(), Front);
            // At least 3, since the total can include sales made before this cheque.
            Assert.True(cheque.TotalIncomeSum >= 3m);

            var x = device.DoXReport(new XReportTask(), null, View);
            // The X report shows the same income total as the last cheque, and the Z report after
            // it shows zero.
            Assert.Equal(cheque.TotalIncomeSum, x.TotalIncomeSum);
            var z = device.DoZReport(null, new ZReportTask(), null, View);

            Assert.Equal(0m, z.TotalIncomeSum);
            var paper = Paper();
            Assert.Contains("X REPORT", paper);
            Assert.Contains("Z REPORT", paper);
        }

        [Fact]
        public void RegisterDataStatusAndDrawerComeFromTheDevice()
        {
            var device = StartDevice();

            // The bill cheque returns the register data, carrying the serial number and a positive
            // document number.
            var data = device.DoBillCheque(new BillTask(), View);
            Assert.Equal("DT000001", data.SerialNumber);
            Assert.True(data.DocumentNumber > 0);
            Assert.Equal(0, device.GetCashRegisterStatus(new GetCashRegisterStatusTask()).ErrorCode);
            // Equal compares in order, so the supported commands must stay in this sequence.
            Assert.Equal(new[] { "PrintLastReceipt", "PrintDiagnosticInfo", "PrintPeriodicReport" }, device.GetQueryInfo().SupportedCommands.Select(c => c.Code));
            Assert.True(device.GetCashRegisterDriverParameters().IsBillTaskSupported);

            // The drawer reads closed until OpenDrawer is called, then open.
            Assert.False(device.IsDrawerOpened());
            device.OpenDrawer(null, View);
            Assert.True(device.IsDrawerOpened());
        }

        [Fact]
        public void ServiceCommandsPrintTheDuplicateAndTheDiagnostic()
        {
            var device = StartDevice();
            device.DoCheque(PaidCash(Cheque(Sale("Lemonade", 1, 4m))), View, new OperationDataContext(), Front);

            // Both service commands are static and print to the same paper as the started device.
            DatecsCashRegister.PrintDuplicateReceipt();
            DatecsCashRegister.PrintDiagnosticInformation();

            var paper = Paper();
            Assert.Contains("DUPLICATE", paper);
            Assert.Contains("DIAGNOSTIC", paper);
        }

        [Fact]
        public void ClosedOrderButtonPrintsACopyOfTheOrdersDocument()
        {
            var device = StartDevice();
            var task = PaidCash(Cheque(Sale("Soup of the day", 1, 5.5m)));
            // The cheque's document number is kept to check the copy printed later.
            var document = device.DoCheque(task, View, new OperationDataContext(), Front).DocumentNumber;
            var button = Front.ClosedOrderButtons.Single();
            Assert.Equal(Resource.PrintCopyButtonName, button.Caption);
            MarkPaper();

            // The callback takes the view, the closed order and the register it is offered on; on
            // the register that printed the order it prints a copy naming that document.
            button.Callback((View, Front.Orders[task.OrderId], Front.CashRegisters[device.DeviceId]));
            Assert.Contains($"COPY DOC {document}", Paper());

            // A register other than the one that printed the order only gets a message and no
            // copy.
            button.Callback((View, Front.Orders[task.OrderId], new CashRegisterInfo { Id = Guid.NewGuid() }));
            Assert.Contains(Resource.DocumentCopyCannotBePrintedHere, Front.Messages.Last());

            var unprinted = new Order();
            Front.Orders[unprinted.Id] = unprinted;
            // An order that was never printed has no document, so only a message is shown.
            button.Callback((View, unprinted, Front.CashRegisters[device.DeviceId]));
            Assert.Contains(Resource.NoDocumentsFoundToPrint, Front.Messages.Last());
        }

        [Fact]
        public void ExternalDriverFactoryFollowsTheFiscalInvoicesSetting()
        {
            // TestHost.Dispose sets FiscalInvoices back to false, so without it the factory gives
            // the fiscal check driver, and setting it true gives the invoice driver.
            Assert.IsType<FiscalCheckDriver>(new CashRegisterFactory().CreateDriver(null));

            Settings.Default["FiscalInvoices"] = true;
            Assert.IsType<FiscalInvoicesDriver>(new CashRegisterFactory().CreateDriver(null));
        }
    }
}
