/*
 * Drives a started register through fiscal invoices, refunds (stornos), refund links and the order
 * storage, and checks both the printed paper and the rows the plug-in stores. Most tests start a
 * device through TestHost, optionally set an invoice number range with StartWithInvoiceRange, call
 * DoCheque, then read what was printed since the last MarkPaper. Stored rows are read back with
 * TryGetOrderEntityByOrderId, so each refund test needs its earlier sale to have stored a row
 * (UNP, fiscal receipt count, invoice number) first. FiscalInvoices is a static setting shared by
 * all tests, and TestHost.Dispose sets it back to false after each one.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Properties;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using FP3530;
using Xunit;

namespace DatecsCashRegisterPlugin.Tests
{
    /// <summary>Fiscal invoice, refund, refund link, and the order storage they rest on.</summary>
    public class InvoiceRefundTests : TestHost
    {
        /// <summary>
        /// The name is 30 characters long, so AssertClientInfo can check that the printed buyer
        /// line is cut at 26; a name shorter than 26 would make its Substring throw.
        /// </summary>
        private const string CustomerName = "Balkan Trading Company Limited";

        [Fact]
        public void FiscalInvoicePrintsClientInfoAndStoresTheInvoiceNumber()
        {
            // With the range 100 to 199 the first invoice gets number 100, which the paper shows
            // padded to ten digits and the storage keeps as the int 100.
            var device = StartWithInvoiceRange(100, 199);
            var task = Invoice(Sale("Catering", 1, 120m));
            // Totals are read before the cheque so the income check below is relative to whatever
            // the register already held.
            var before = device.GetCashRegisterData();

            var result = device.DoCheque(task, View, new OperationDataContext(), Front);

            var paper = Paper();
            AssertRow(paper, "INVOICE No", "0000000100");
            // The quantity is printed with three decimals and the price and sum with two.
            AssertRow(paper, "  1.000 x 120.00", "120.00 B");
            AssertClientInfo(paper);
            Assert.Contains("SELLER: Anna", Lines(paper));
            Assert.Contains("INVOICE CLOSED", paper);
            Assert.Equal(before.TotalIncomeSum + 120m, result.TotalIncomeSum);

            // The row is read through a new Storage instance rather than through the device, and
            // it must carry the invoice flag, number and the customer's name and code.
            var row = new Storage().TryGetOrderEntityByOrderId(task.OrderId);
            Assert.True(row.IsInvoice);
            Assert.Equal(100, row.InvoiceNumber);
            Assert.Equal(CustomerName, row.CustomerNameInvoice);
            Assert.Equal("204567891", row.CustomerDetailsInfoCodeInvoice);
        }

        [Fact]
        public void InvoiceNeedsTheCustomerAndTheSetting()
        {
            var device = StartWithInvoiceRange(100, 199);
            // Two tasks are built to fail: one with no customer at all and one whose customer has
            // no code, and both must be refused with the same message.
            var noCustomer = Invoice(Sale("Catering", 1, 10m));
            noCustomer.CustomerDetailsInfo = null;
            var noCode = Invoice(Sale("Catering", 1, 10m));
            noCode.CustomerDetailsInfo.Code = null;

            foreach (var task in new[] { noCustomer, noCode })
            {
                var error = Assert.Throws<PaymentActionFailedException>(() => device.DoCheque(task, View, new OperationDataContext(), Front));
                Assert.Equal(Resource.UnknowInformationAboutClient, error.Message);
            }
            // Neither refusal printed anything since the mark set in StartWithInvoiceRange.
            Assert.Equal("", Paper());

            // With the setting off, the same kind of invoice task prints as an ordinary fiscal
            // receipt with no invoice header and no client lines.
            Settings.Default["FiscalInvoices"] = false;
            device.DoCheque(Invoice(Sale("Catering", 1, 10m)), View, new OperationDataContext(), Front);

            var paper = Paper();
            Assert.Contains("FISCAL RECEIPT CLOSED", paper);
            Assert.DoesNotContain("INVOICE", paper);
            Assert.DoesNotContain("EIK:", paper);
        }

        [Fact]
        public void ExhaustedInvoiceRangeOffersToSetANewOne()
        {
            // The range holds the single number 5, so the first invoice uses it up and the next
            // one finds the range exhausted.
            var device = StartWithInvoiceRange(5, 5);
            device.DoCheque(Invoice(Sale("Tea", 1, 2m)), View, new OperationDataContext(), Front);
            var task = Invoice(Sale("Tea", 1, 2m));
            var context = new OperationDataContext();
            // The message count is taken here so only messages posted by the call below are
            // searched.
            var messages = Front.Messages.Count;
            // OK is answered on the exhausted-range popup, but no number answers are queued, so
            // the range dialogs return nothing and the operation is cancelled.
            View.OkCancelAnswer = true;
            MarkPaper();

            // OK on the popup, then no numbers in the dialogs: cancelled
            var error = Assert.Throws<PaymentActionFailedException>(() => device.DoCheque(task, View, context, Front));

            Assert.StartsWith(Resource.RangeInvoiceHasBeenExhausted, error.Message);
            Assert.Contains(Front.Messages.Skip(messages), m => m.StartsWith("[notification]") && m.Contains(Resource.ButtonTextCancel));
            Assert.DoesNotContain("INVOICE No", Paper());

            // OK, then the two numbers: command 66 sets the new range and the retry prints
            messages = Front.Messages.Count;
            // 20 and 30 are read as the new range's start and end, in that order.
            View.NumberAnswers.Enqueue(20);
            View.NumberAnswers.Enqueue(30);
            // Setting the new range still ends this call with an exception and no invoice; the
            // empty queue shows both numbers were read, and the success message shows the range
            // was set.
            Assert.Throws<PaymentActionFailedException>(() => device.DoCheque(task, View, context, Front));
            Assert.Empty(View.NumberAnswers);
            Assert.Contains(Front.Messages.Skip(messages), m => m.Contains(Resource.ExecutedSuccessfullyString));

            MarkPaper();
            // The same task and context are used again, and this attempt prints with the first
            // number of the new range.
            device.DoCheque(task, View, context, Front);

            AssertRow(Paper(), "INVOICE No", "0000000020");
            Assert.Equal(20, new Storage().TryGetOrderEntityByOrderId(task.OrderId).InvoiceNumber);
            device.DoCheque(Invoice(Sale("Tea", 1, 2m)), View, new OperationDataContext(), Front);
            // The number goes from 20 to 21, within the new range.
            AssertRow(Paper(), "INVOICE No", "0000000021"); // the range runs to 30
        }

        [Fact]
        public void InvoiceOpenFailsOnAPrinterThatIsNotConnected()
        {
            string all = "", fiscal = "";

            // A driver object that was never connected is used, and the check only needs Open to
            // return a non-zero status instead of throwing; all and fiscal are its ref outputs.
            Assert.NotEqual(0, ExecuteReceiptInvoice.Open(new CFD_BGR(), "1", "0000", "1", "I", "", ref all, ref fiscal));
        }

        [Fact]
        public void RefundPrintsAStornoOfTheStoredReceiptOfTheChosenType()
        {
            var device = StartDevice();
            var sale = PaidCash(Cheque(Sale("Wine", 1, 15m)));
            device.DoCheque(sale, View, new OperationDataContext(), Front);
            var original = new Storage().TryGetOrderEntityByOrderId(sale.OrderId);
            // The answer is a zero-based index, so the third storno type is chosen, which the
            // paper shows as STORNO T.
            View.ChooserAnswer = 2; // E, R, T
            MarkPaper();
            var before = device.GetCashRegisterData();

            var result = device.DoCheque(Refund(sale.OrderId, Sale("Wine", 1, 15m)), View, new OperationDataContext(), Front);

            var paper = Paper();
            Assert.Contains("STORNO RECEIPT", paper);
            // The storno names the stored row's fiscal receipt count as the document it cancels,
            // and its UNP on a separate line.
            AssertRow(paper, "STORNO T", "OF DOC " + original.FiscalReceiptCount);
            Assert.Contains("OF UNP " + original.UNP, Lines(paper));
            Assert.Contains("STORNO CLOSED", paper);
            // A refund paid in cash lowers both the income total and the cash held by the refunded
            // 15.
            Assert.Equal(before.TotalIncomeSum - 15m, result.TotalIncomeSum);
            Assert.Equal(before.CashSum - 15m, result.CashSum);
        }

        [Fact]
        public void RefundFailsWithoutEnoughCashAStoredOrderOrAStornoType()
        {
            var device = StartDevice();
            var sale = PaidCash(Cheque(Sale("Wine", 1, 15m)));
            device.DoCheque(sale, View, new OperationDataContext(), Front);
            MarkPaper();

            // The refund is 100 more than the cash the register holds, so it must be refused with
            // NotEnoughCash.
            var tooMuch = Refund(sale.OrderId, Sale("Wine", 1, device.GetCashRegisterData().CashSum.Value + 100m));
            var error = Assert.Throws<PaymentActionFailedException>(() => device.DoCheque(tooMuch, View, new OperationDataContext(), Front));
            Assert.Equal(Resource.NotEnoughCash, error.Message);

            // This refund's order was never printed, so no stored row exists to storno.
            var unknown = PaidCash(Cheque(Sale("Wine", 1, 15m)));
            unknown.IsRefund = true;
            Assert.Throws<PaymentActionFailedException>(() => device.DoCheque(unknown, View, new OperationDataContext(), Front));

            View.ChooserAnswer = -1; // the chooser closed without a choice
            Assert.Throws<PaymentActionFailedException>(() => device.DoCheque(Refund(sale.OrderId, Sale("Wine", 1, 15m)), View, new OperationDataContext(), Front));

            // None of the three refusals printed a storno.
            Assert.DoesNotContain("STORNO", Paper());
        }

        [Fact]
        public void InvoiceRefundUsesTheStoredClientInfo()
        {
            var device = StartWithInvoiceRange(300, 399);
            var invoice = Invoice(Sale("Catering", 1, 50m));
            device.DoCheque(invoice, View, new OperationDataContext(), Front);
            MarkPaper();

            // The refund task carries no customer data, so the client lines and invoice number 300
            // on the storno must come from the row stored for the invoice.
            device.DoCheque(Refund(invoice.OrderId, Sale("Catering", 1, 50m)), View, new OperationDataContext(), Front);

            var paper = Paper();
            Assert.Contains("STORNO INVOICE", paper);
            AssertRow(paper, "INVOICE No", "0000000300");
            AssertClientInfo(paper);
            Assert.Contains("STORNO CLOSED", paper);
        }

        [Fact]
        public void ChequeTaskProcessorLinksARefundToItsPastOrder()
        {
            var device = StartDevice();
            var sale = PaidCash(Cheque(Sale("Beer", 1, 4m)));
            device.DoCheque(sale, View, new OperationDataContext(), Front);
            var original = new Storage().TryGetOrderEntityByOrderId(sale.OrderId);
            // The plug-in registers exactly one cheque task processor when it starts.
            var processor = Front.ChequeTaskProcessors.Single();

            // only a refund is linked
            var other = PaidCash(Cheque(Sale("Beer", 1, 4m)));
            // A task that is not a refund is ignored: no row is stored under its order id.
            processor.BeforeDoChequeAction(other, null, new CashRegisterChequeExtensions { PastOrderId = sale.OrderId }, View);
            Assert.Null(new Storage().TryGetOrderEntityByOrderId(other.OrderId));

            var refund = PaidCash(Cheque(Sale("Beer", 1, 4m)));
            refund.IsRefund = true;
            // For a refund, the processor links the refund's order id to PastOrderId, so the later
            // DoCheque finds the past sale's row and its UNP.
            processor.BeforeDoChequeAction(refund, null, new CashRegisterChequeExtensions { PastOrderId = sale.OrderId }, View);
            MarkPaper();

            device.DoCheque(refund, View, new OperationDataContext(), Front);

            Assert.Contains("OF UNP " + original.UNP, Lines(Paper()));
        }

        [Fact]
        public void StorageFindsAnOrderByItsIdItsLinkedIdOrTheFrontsStornedOrderId()
        {
            var storage = new Storage();
            var orderId = FrontOrder(null).Id;
            // InsertOrReplace keeps one row per order id, so the second save replaces the first
            // UNP.
            storage.InsertOrReplace(Row(orderId, "DT000001-0001-0000001"));
            storage.InsertOrReplace(Row(orderId, "DT000001-0001-0000002")); // saved again: replaced

            Assert.Equal("DT000001-0001-0000002", storage.TryGetOrderEntityByOrderId(orderId).UNP);

            var linkedId = FrontOrder(null).Id;
            // After UpdateGuid, looking up linkedId returns the row stored under orderId.
            storage.UpdateGuid(linkedId, orderId);
            Assert.Equal(orderId, storage.TryGetOrderEntityByOrderId(linkedId)?.OrderId);

            // Front orders whose StornedOrderId points at a stored order, directly or through a
            // linked id, resolve to that order's row; an order pointing at nothing resolves to
            // null.
            var storno = FrontOrder(orderId);
            var stornoOfLinked = FrontOrder(linkedId);
            Assert.Equal(orderId, storage.TryGetOrderEntityByOrderId(storno.Id)?.OrderId);
            Assert.Equal(orderId, storage.TryGetOrderEntityByOrderId(stornoOfLinked.Id)?.OrderId);
            Assert.Null(storage.TryGetOrderEntityByOrderId(FrontOrder(null).Id));

            // Saving under the storno's own id adds a second row and leaves the storned order's
            // row unchanged, and the storno id then resolves to its own row.
            storage.InsertOrReplace(Row(storno.Id, "DT000001-0001-0000003")); // added beside the storned order's row
            Assert.Equal("DT000001-0001-0000002", storage.TryGetOrderEntityByOrderId(orderId)?.UNP);
            Assert.Equal("DT000001-0001-0000003", storage.TryGetOrderEntityByOrderId(storno.Id)?.UNP);
        }

        [Fact]
        public void PrepaymentIdIsStoredOnce()
        {
            var storage = new Storage();
            var paymentId = Guid.NewGuid();
            var rows = PaymentRows();

            // The same PaymentId is inserted twice with different order ids, and the table must
            // grow by one row only.
            storage.InsertPaymentEntity(new PaymentEntity { PaymentId = paymentId, OrderId = FrontOrder(null).Id });
            storage.InsertPaymentEntity(new PaymentEntity { PaymentId = paymentId, OrderId = FrontOrder(null).Id });

            Assert.Equal(rows + 1, PaymentRows());
        }

        /// <summary>Rows of the plug-in's payment table, read through the SQL CE stand-in.</summary>
        private static long PaymentRows()
        {
            // The file path is the plug-in's database under the data directory that TestHost sets.
            var file = Path.Combine(DataDirectory, "Brarovo.Front.Api.DatecsCashRegisterPlugin", "OrderStorage.sdf");
            using (var connection = new SqlCeConnection("Data Source = " + file))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "SELECT COUNT(*) FROM PaymentEntity";
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        private ICashRegister StartWithInvoiceRange(int start, int end)
        {
            // The setting is switched on before the device starts, and InitInvoice then reads the
            // range's start and end from the two queued number answers.
            Settings.Default["FiscalInvoices"] = true;
            var device = StartDevice();
            View.NumberAnswers.Enqueue(start);
            View.NumberAnswers.Enqueue(end);
            DatecsCashRegister.InitInvoice(View);
            // Marking after setup keeps the range initialization's output out of the test's paper.
            MarkPaper();
            return device;
        }

        /// <summary>
        /// The customer has all four fields AssertClientInfo checks, and the task is marked as a
        /// detailed invoice.
        /// </summary>
        private ChequeTask Invoice(params ChequeSale[] sales)
        {
            var task = PaidCash(Cheque(sales));
            task.EInvoiceType = EInvoiceType.Detailed;
            task.CustomerDetailsInfo = new OrganizationDetailsInfo { Name = CustomerName, Code = "204567891", AccountingReasonCode = "BG204567891", Address = "Sofia, 1 Vitosha Blvd" };
            return task;
        }

        /// <summary>
        /// No new front order is made: the refund reuses the sale's order id, which is how the
        /// storno finds the stored row.
        /// </summary>
        private static ChequeTask Refund(Guid orderId, params ChequeSale[] sales)
        {
            var task = new ChequeTask { OrderId = orderId, IsRefund = true, CashierName = "Anna", OpenTime = new DateTime(2026, 12, 18, 11, 0, 0) };
            task.Sales.AddRange(sales);
            return PaidCash(task);
        }

        /// <summary>
        /// The order is registered with the front so the storage can follow its StornedOrderId;
        /// null means it storns nothing.
        /// </summary>
        private Order FrontOrder(Guid? stornedOrderId)
        {
            var order = new Order { StornedOrderId = stornedOrderId };
            Front.Orders[order.Id] = order;
            return order;
        }

        /// <summary>The customer's lines of an invoice or invoice storno, the buyer's name cut at 26.</summary>
        private static void AssertClientInfo(string paper)
        {
            var lines = Lines(paper);
            Assert.Contains("EIK: 204567891", lines);
            Assert.Contains("TAX No: BG204567891", lines);
            Assert.Contains("BUYER: " + CustomerName.Substring(0, 26), lines);
            Assert.Contains("ADDRESS: Sofia, 1 Vitosha Blvd", lines);
        }

        /// <summary>
        /// Only the order id and UNP vary; the other fields are fixed values that let a row be
        /// inserted.
        /// </summary>
        private static OrderEntity Row(Guid orderId, string unp) => new OrderEntity
        {
            OrderId = orderId, UNP = unp, FiscalReceiptCount = "1", OrderNumber = 3, DateTime = "181226103000", InvoiceNumber = -1
        };
    }
}
