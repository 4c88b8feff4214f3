/*
 * Drives cheque printing end to end through a device started from the plug-in's factory, then
 * checks the printed text, the register totals the device reports, and the order row the plug-in
 * stores. Each test starts its own device and reads the printed text with Paper(). MarkPaper() is
 * called first wherever a later read must hold only what a later call printed. The cases cover
 * payment kinds, repeated and failed attempts, a zero sale, a missing tax group, discounts and
 * prepayments, line cutting, guest names, and the detailed cheque built from the order's items.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Documents.Fiscal;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Models;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages;
using Brarovo.Front.Api.Exceptions;
using Xunit;

namespace DatecsCashRegisterPlugin.Tests
{
    /// <summary>Fiscal cheque and detailed cheque, through the device the factory created.</summary>
    public class ChequeTests : TestHost
    {
        /// <summary>
        /// Forty-two dashes, matching the Font0Width of 42 that DeviceTests expects from the
        /// settings form.
        /// </summary>
        private static readonly string Divider = new string('-', 42);

        [Fact]
        public void FiscalChequePrintsSalesPaymentsAndTotalAndStoresTheOrder()
        {
            var device = StartDevice();
            // Espresso gives 2 x 2.50 = 5.00 and Cheesecake gives 6.40, for 11.40 in all, which
            // the three payments 5 + 4 + 2.40 also make. The Cheesecake's tax id А prints as group
            // A, and the Espresso prints in group B.
            var task = Cheque(Sale("Espresso", 2, 2.50m), Sale("Cheesecake", 1, 6.40m, "А"));
            task.Sales[0].GuestName = "Ivan";
            // Per the rows asserted below, register id "0" prints as CASH, "3" prints as VOUCHER,
            // and the non-numeric "terminal" prints as CARD.
            task.CashPayments.Add(new ChequeCashPayment { Sum = 5m, PaymentRegisterId = "0" });
            task.CardPayments.Add(new ChequeCardPayment { Sum = 4m, PaymentRegisterId = "3" });
            task.CardPayments.Add(new ChequeCardPayment { Sum = 2.40m, PaymentRegisterId = "terminal" });
            // Totals are read before the cheque so the asserts check the increase rather than
            // absolute sums.
            var before = device.GetCashRegisterData();

            var result = device.DoCheque(task, View, new OperationDataContext(), Front);

            var paper = Paper();
            AssertRow(paper, "  2.000 x 2.50", "5.00 B");
            AssertRow(paper, "  1.000 x 6.40", "6.40 A");
            AssertRow(paper, "TOTAL", "11.40");
            AssertRow(paper, "CASH", "5.00");
            AssertRow(paper, "VOUCHER", "4.00");
            AssertRow(paper, "CARD", "2.40");
            Assert.Contains("FISCAL RECEIPT CLOSED", paper);
            // A guest name is set, but PrintGuestName is not switched on here (the guest-name test
            // turns it on), so the name must not reach the paper.
            Assert.DoesNotContain("Ivan", paper);
            // Income rises by the full 11.40, while CashSum rises only by the 5.00 paid in cash.
            // The voucher and card parts don't count as cash.
            Assert.Equal(before.TotalIncomeSum + 11.40m, result.TotalIncomeSum);
            Assert.Equal(before.CashSum + 5m, result.CashSum);

            var row = new Storage().TryGetOrderEntityByOrderId(task.OrderId);
            // The stored UNP is DT000001-0001- followed by seven digits, and the same value is
            // printed after "UNP ".
            Assert.Matches(@"^DT000001-0001-\d{7}$", row.UNP);
            Assert.Contains("UNP " + row.UNP, paper);
            AssertRow(paper, "OP 1 TILL 1", "No " + row.UNP.Substring(row.UNP.Length - 7)); // the next receipt's number
            // The row keeps the receipt count as the string form of the document number the device
            // returned.
            Assert.Equal(result.DocumentNumber.ToString(), row.FiscalReceiptCount);
            Assert.Equal(7, row.OrderNumber);
            Assert.False(row.IsInvoice);
        }

        [Fact]
        public void OperationRepeatedWithItsContextIsPrintedOnceButAFailedAttemptIsPrinted()
        {
            var device = StartDevice();
            var task = PaidCash(Cheque(Sale("Tea", 1, 3m)));
            var context = new OperationDataContext();

            var first = device.DoCheque(task, View, context, Front);
            MarkPaper();
            // This is the same task with the same context, so the device must treat the operation
            // as already done: print nothing and return the same totals.
            var again = device.DoCheque(task, View, context, Front);

            Assert.Equal("", Paper());
            Assert.Equal(first.TotalIncomeSum, again.TotalIncomeSum);

            // a context whose saved state is the current one: the earlier attempt printed nothing
            var failed = new OperationDataContext();
            // The context's custom data holds a serialised VerifierState. Saving the register's
            // current total makes the earlier attempt look as if it changed nothing, so the cheque
            // prints again and the total rises by the 3.00 tea.
            failed.SetCustomData(VerifierState.SerializeState(new VerifierState { TotalIncomeSum = again.TotalIncomeSum }));
            var retried = device.DoCheque(PaidCash(Cheque(Sale("Tea", 1, 3m))), View, failed, Front);

            Assert.Contains("FISCAL RECEIPT CLOSED", Paper());
            Assert.Equal(again.TotalIncomeSum + 3m, retried.TotalIncomeSum);
        }

        [Fact]
        public void SingleZeroSaleIsNoFiscalOperation()
        {
            var device = StartDevice();
            // A single line priced 0 with an empty product id, paid by a zero card payment.
            var task = Cheque(new ChequeSale { Name = "Card slip", Amount = 1, Price = 0, Sum = 0, TaxId = "Б", ProductId = Guid.Empty });
            task.CardPayments.Add(new ChequeCardPayment { Sum = 0, PaymentRegisterId = "1" });
            var context = new OperationDataContext();
            var before = device.GetCashRegisterData();

            var result = device.DoCheque(task, View, context, Front);

            // Nothing is printed, the totals are unchanged, no verifier state is left in the
            // context and no order row is stored. The device treats this cheque as no fiscal
            // operation at all.
            Assert.Equal("", Paper());
            Assert.Equal(before.TotalIncomeSum, result.TotalIncomeSum);
            Assert.Null(context.GetCustomData());
            Assert.Null(new Storage().TryGetOrderEntityByOrderId(task.OrderId));
        }

        [Fact]
        public void MissingTaxCancelsOnFastReplacementElseGoesToTheDefaultGroup()
        {
            var device = StartDevice();
            var fast = PaidCash(Cheque(Sale("Water", 1, 1.20m, taxId: null)));
            // With fast payment replacement, a missing tax id is an error instead of falling back
            // to the default group.
            fast.IsPaymentTypeFastReplacement = true;
            var before = device.GetCashRegisterData();

            // The receipt is already open when the tax check fails, so the paper shows it
            // cancelled and the income total stays as it was.
            var error = Assert.Throws<PaymentActionFailedException>(() => device.DoCheque(fast, View, new OperationDataContext(), Front));

            Assert.Equal(Resource.UnknownTaxRateString, error.Message);
            Assert.Contains("*** RECEIPT CANCELLED ***", Paper());
            Assert.Equal(before.TotalIncomeSum, device.GetCashRegisterData().TotalIncomeSum);

            MarkPaper();
            // The same sale without fast replacement goes through and prints in the default group
            // B.
            device.DoCheque(PaidCash(Cheque(Sale("Water", 1, 1.20m, taxId: null))), View, new OperationDataContext(), Front);
            AssertRow(Paper(), "  1.000 x 1.20", "1.20 B");

            // with no payments at all the sale's own group gives way to the default one
            var sale = new ChequeSale { TaxId = "А" };
            Assert.Equal("Б", PluginTaxHelpers.GetTaxGroup(new ChequeTask(), "Б", sale));
            // Once a cash payment is present, the sale keeps its own group А instead.
            Assert.Equal("А", PluginTaxHelpers.GetTaxGroup(PaidCash(new ChequeTask()), "Б", sale));
        }

        [Fact]
        public void DiscountIncreaseAndPrepaymentArePrintedAsCorrections()
        {
            var device = StartDevice();
            var discounted = Sale("Soup", 2, 3m);
            // Soup is 2 x 3.00 = 6.00 less the 1.00 discount, giving 5.00. Steak is 10.00 plus
            // 1.50, giving 11.50. The TOTAL of 16.50 is their sum.
            discounted.DiscountSum = 1m;
            discounted.Sum = 5m;
            var increased = Sale("Steak", 1, 10m);
            increased.IncreaseSum = 1.50m;
            increased.Sum = 11.50m;
            var before = device.GetCashRegisterData();

            var result = device.DoCheque(PaidCash(Cheque(discounted, increased)), View, new OperationDataContext(), Front);

            var paper = Paper();
            // The discount and surcharge are printed as rows of their own under the sale, each
            // signed and tagged with the sale's tax group.
            AssertRow(paper, "  DISCOUNT", "-1.00 B");
            AssertRow(paper, "  SURCHARGE", "+1.50 B");
            AssertRow(paper, "TOTAL", "16.50");
            Assert.Equal(before.TotalIncomeSum + 16.50m, result.TotalIncomeSum);

            // a prepayment is taken off the lines and printed after the payments, above the footer
            MarkPaper();
            var prepaid = Cheque(Sale("Cake", 1, 8m));
            prepaid.PrepaymentIds.Add(Guid.NewGuid());
            prepaid.PrepaymentSum = 3m;
            prepaid.TextAfterCheque = new Document { Markup = new XElement("doc", new XElement("line", "Thank you")) };
            device.DoCheque(PaidCash(prepaid), View, new OperationDataContext(), Front);

            var lines = Lines(Paper());
            // The 3.00 prepayment on the 8.00 cake appears as a discount row of -3.00.
            AssertRow(string.Join("\n", lines), "  DISCOUNT", "-3.00 B");
            var prepaymentLine = Array.IndexOf(lines, "Prepayment: 3.00");
            // The prepayment line must come after the CASH row and directly above the first footer
            // line.
            Assert.True(prepaymentLine > Array.FindIndex(lines, l => l.StartsWith("CASH")), "prepayment line after the payments");
            Assert.Equal(prepaymentLine + 1, Array.IndexOf(lines, "Thank you"));

            // fully prepaid, no payments: the internal payment closes the receipt
            MarkPaper();
            var covered = Cheque(Sale("Cake", 1, 8m));
            covered.PrepaymentIds.Add(Guid.NewGuid());
            covered.PrepaymentSum = 8m;
            device.DoCheque(covered, View, new OperationDataContext(), Front);

            paper = Paper();
            // The 8.00 cake less the 8.00 prepayment prints a TOTAL of 0.00.
            AssertRow(paper, "TOTAL", "0.00");
            Assert.Contains("FISCAL RECEIPT CLOSED", paper);
        }

        [Fact]
        public void LongNamesAndFooterLinesAreCutAt26Characters()
        {
            var device = StartDevice();
            // At 63 characters, the name needs three rows of 26, so the test checks the first two
            // pieces in order.
            const string name = "Grilled chicken breast with roasted vegetables and garlic sauce";
            var task = PaidCash(Cheque(Sale(name, 1, 9m)));
            task.TextAfterCheque = new Document
            {
                Markup = new XElement("doc",
                    new XElement("line", "Thank you for visiting our restaurant today"),
                    new XElement("line", " "),
                    new XElement("line", "See you"))
            };

            device.DoCheque(task, View, new OperationDataContext(), Front);

            var lines = Lines(Paper());
            // Names are cut at exactly 26 characters, not at a word break: the first row ends in
            // the middle of "with".
            var first = Array.IndexOf(lines, name.Substring(0, 26));
            Assert.True(first >= 0, "first row of the name");
            Assert.Equal(name.Substring(26, 26), lines[first + 1]);
            // The footer's remainder is printed without its leading space, and the blank line is
            // dropped, so "See you" follows directly.
            var footer = Array.IndexOf(lines, "Thank you for visiting our");
            Assert.True(footer >= 0, "first part of the footer line");
            Assert.Equal(new[] { "restaurant today", "See you" }, lines.Skip(footer + 1).Take(2));
        }

        [Fact]
        public void GuestNamesArePrintedOncePerGuestWhenSet()
        {
            // PrintGuestName is switched on through the settings edit.
            var device = StartDevice(DeviceSettings(edit: s => Setting<DeviceBooleanSetting>(s, "PrintGuestName").Value = true));
            var tea = Sale("Tea", 1, 2m);
            tea.GuestName = "Maria";
            var coffee = Sale("Coffee", 1, 3m);
            coffee.GuestName = "Ivan";
            var juice = Sale("Juice", 1, 4m);
            juice.GuestName = "Maria";

            device.DoCheque(PaidCash(Cheque(tea, coffee, juice)), View, new OperationDataContext(), Front);

            var lines = Lines(Paper()).ToList();
            // Maria has two sales but her name appears only once, with her sales gathered under
            // it.
            Assert.Single(lines, "Maria");
            Assert.Single(lines, "Ivan");
            // Ivan's group with Coffee comes first, although Maria's Tea is the first sale. Within
            // Maria's group, Tea keeps its place before Juice.
            Assert.True(lines.IndexOf("Ivan") < lines.IndexOf("Coffee"));
            Assert.True(lines.IndexOf("Coffee") < lines.IndexOf("Maria"));
            Assert.True(lines.IndexOf("Maria") < lines.IndexOf("Tea") && lines.IndexOf("Tea") < lines.IndexOf("Juice"));
        }

        [Fact]
        public void DetailedChequePrintsTheOrderItemsWithDividersAndFallsBackWithAPrepayment()
        {
            // With FullChequeSetting on, the cheque lists the order's items instead of the task's
            // sales.
            var device = StartDevice(DeviceSettings(edit: s => Setting<DeviceBooleanSetting>(s, "FullChequeSetting").Value = true));
            // The single sale of 23.50 equals the items' total: Pizza at 9.00 after its discount,
            // Cheese at 1.50, and the two halves at 6.00 and 7.00.
            var task = Cheque(Sale("Summary line", 1, 23.50m));
            var order = (Order)Front.Orders[task.OrderId];
            order.Items.Add(new OrderProductItem
            {
                Product = new Product { Name = "Pizza" },
                Amount = 1, Price = 10m, ResultSum = 9m, TaxPercent = 20,
                AssignedModifiers = { new OrderModifierItem { Product = new Product { Name = "Cheese", VatPercent = 9 }, Amount = 1, Price = 1.50m, ResultSum = 1.50m } }
            });
            // A compound item prints each component as half a unit, named together with the size:
            // 0.5 x 12.00 = 6.00 and 0.5 x 14.00 = 7.00.
            order.Items.Add(new OrderCompoundItem
            {
                Amount = 1,
                Size = new Product { Name = "L" },
                PrimaryComponent = new OrderCompoundItemComponent { Product = new Product { Name = "Margherita" }, Price = 12m, ResultSum = 6m, TaxPercent = 20 },
                SecondaryComponent = new OrderCompoundItemComponent { Product = new Product { Name = "Diavola" }, Price = 14m, ResultSum = 7m, TaxPercent = 20 }
            });

            device.DoCheque(PaidCash(task), View, new OperationDataContext(), Front);

            var lines = Lines(Paper());
            var printed = string.Join("\n", lines);
            var expected = new[] { Divider, "Pizza", "Cheese", Divider, "Margherita L", Divider, "Diavola L", Divider };
            // Only lines found in the expected set are compared, so the order of items, modifiers
            // and dividers is checked while the price rows between them are ignored.
            Assert.Equal(expected, lines.Where(l => expected.Contains(l)));
            // Pizza's 10.00 price against its 9.00 result sum prints a 1.00 discount. TaxPercent
            // 20 gives group B, and the cheese's VatPercent 9 gives group D.
            AssertRow(printed, "  DISCOUNT", "-1.00 B");
            AssertRow(printed, "  1.000 x 1.50", "1.50 D");
            AssertRow(printed, "  0.500 x 12.00", "6.00 B");
            AssertRow(printed, "  0.500 x 14.00", "7.00 B");
            AssertRow(printed, "TOTAL", "23.50");
            Assert.DoesNotContain("Summary line", lines);

            MarkPaper();
            var prepaid = Cheque(Sale("Summary line", 1, 23.50m));
            ((Order)Front.Orders[prepaid.OrderId]).Items.AddRange(order.Items);
            prepaid.PrepaymentIds.Add(Guid.NewGuid());
            prepaid.PrepaymentSum = 3.50m;
            device.DoCheque(PaidCash(prepaid), View, new OperationDataContext(), Front);

            lines = Lines(Paper());
            Assert.Contains("Summary line", lines);
            Assert.DoesNotContain("Pizza", lines);
            Assert.DoesNotContain(Divider, lines);
        }

    }
}
