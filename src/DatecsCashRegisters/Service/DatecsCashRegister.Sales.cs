/*
 * Builds the sale lines of a fiscal receipt and checks, by comparing device totals, whether an
 * earlier cheque attempt already went through. ProceedSales chooses between two paths. The
 * detailed path prints order items and their modifiers, and the summary path prints the task's
 * Sales list. Both paths feed each line into PrintReceiptLine and share one running prepaymentSum
 * passed by ref, so the prepayment is spent across lines in print order. SetDiscountOrIncrease
 * turns a line's share of that prepayment, plus any discount or increase, into the correction
 * value of a single sale command. The verifier helpers read and store a VerifierState that holds
 * the device's total income sum.
 */
using System;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Models;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using System.Linq;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands;


namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service
{
    internal sealed partial class DatecsCashRegister : ICashRegister
    {
        /// <summary>
        /// The expected change in total income is the cash payment plus every card payment sum, and
        /// both values are negated for a refund. For example, cash 10 with cards 5 and 5 expects
        /// +20, or -20 for a refund. The cash difference is computed and passed on, but the
        /// comparison uses only the income difference.
        /// </summary>
        private bool IsChequeOperationSuccessful(ChequeTask chequeTask, VerifierState stateBefore, VerifierState currentState)
        {
            var cashSum  = chequeTask.CashPayment;
            var incomeSum = chequeTask.CashPayment + chequeTask.CardPayments.Sum(item => item.Sum);
            if (chequeTask.IsRefund)
            {
                cashSum = -cashSum;
                incomeSum = -incomeSum;
            }
            return IsChequeOperationSuccessful(stateBefore, currentState, cashSum, incomeSum);
        }
        
        /// <summary>
        /// Returns true when either snapshot lacks a total, or when the current total minus the
        /// earlier one equals the expected difference exactly. Example: before 100, after 120,
        /// expected 20 gives true, while after 110 gives false. The log line is written whenever
        /// both totals exist and the method returns true.
        /// </summary>
        private bool IsChequeOperationSuccessful(VerifierState stateBefore, VerifierState currentState, decimal expectedCashSumDiff, decimal expectedTotalIncomeSumDiff)
        {
            if (!currentState.TotalIncomeSum.HasValue || !stateBefore.TotalIncomeSum.HasValue
                || currentState.TotalIncomeSum - stateBefore.TotalIncomeSum == expectedTotalIncomeSumDiff)
            {
                if (currentState.TotalIncomeSum.HasValue && stateBefore.TotalIncomeSum.HasValue)
                    PluginContext.Log.InfoFormat(string.Format("Total income sum deviation: expected diff: {0}, but actual diff is: {1}", expectedTotalIncomeSumDiff, currentState.TotalIncomeSum.Value - stateBefore.TotalIncomeSum.Value));
                return true;
            }
            return false;
        }
        
        private VerifierState GetCurrentState()
        {
            // The state holds only the total income sum read from the device at this moment.
            var totalIncomeSum = GetTotalIncomeSum();
            var state = new VerifierState
            {
                TotalIncomeSum = totalIncomeSum
            };
            return state;
        }
        
        private static VerifierState GetStateBefore(IOperationDataContext operationDataContext)
        {
            // Null or empty custom data means no earlier attempt stored a baseline. The calling
            // method then stores one.
            if (string.IsNullOrEmpty(operationDataContext.GetCustomData()))
                return null;
            return VerifierState.DeserializeState(operationDataContext.GetCustomData());
        }

        private void ProceedSales(ChequeTask chequeTask, bool isPaymentTypeFastReplacement)
        {
            _log.StartMethod($"IsPaymentTypeFastReplacement is {isPaymentTypeFastReplacement}");
            try
            {
                // The table text is printed only when PrintOrderNumber is on and the localized
                // table number is non-empty.
                if (_cashRegisterInfo.PrintOrderNumber && !string.IsNullOrEmpty(chequeTask.TableNumberLocalized))
                {
                    _log.DebugInfo("Printing table and order:", chequeTask.TableNumberLocalized);
                    FiscalCommand(() => ExecuteReceipt.ReceiptFiscalText(_fP, chequeTask.TableNumberLocalized));
                }

                _log.DebugInfo($"Printing fullCheque = {_cashRegisterInfo.FullCheque}");

                // FullChequeSetting selects per-item printing from the order. Otherwise the task's
                // Sales list is printed.
                if (_datecsCashRegisterSettings.FullChequeSetting.Value)
                {
                    ProceedSalesDetailed(chequeTask, isPaymentTypeFastReplacement);
                }
                else
                {
                    ProceedSalesSummary(chequeTask, isPaymentTypeFastReplacement);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends here, including a PaymentActionFailedException from the
                // summary path that has already cancelled the receipt. The receipt is cancelled
                // again and the message is rethrown inside a new PaymentActionFailedException.
                _log.DebugError(ex);
                ExecuteReceipt.ReceiptCancel(_fP);
                throw new PaymentActionFailedException(ex.Message, false);
            }
            _log.FinishMethod();
        }

        private void ProceedSalesDetailed(ChequeTask chequeTask, bool isPaymentTypeFastReplacement)
        {
            // Detailed printing is used only when the task has no prepayment ids. If any exist,
            // the summary path prints the whole cheque.
            if (chequeTask.PrepaymentIds.Count > 0)
            {
                ProceedSalesSummary(chequeTask, isPaymentTypeFastReplacement);
                return;
            }

            var order = PluginContext.Operations.TryGetOrderById(chequeTask.OrderId);

            var prepaymentSum = chequeTask.PrepaymentSum;
            // A divider is printed before the first item and after each item with its modifiers,
            // so every item group sits between dividers.
            FiscalCommand(() => ExecuteReceipt.ReceiptDividerLine(_fP));
            foreach (var item in PluginItemFactory.GetOrderItems(order))
            {
                // An item or modifier with no TaxId falls back to the literal tax group "Б".
                // Quantity is formatted with three decimals and price with two.
                var taxGroup = string.IsNullOrEmpty(item.TaxId) ? "Б" : item.TaxId;
                var quantity = SalesHelper.DecimalToFormattedStrings(item.Amount, "F3");
                var singlePrice = SalesHelper.DecimalToFormattedStrings(item.Price, "F2");
                // Because prepaymentSum is passed by ref, each item and then each of its modifiers
                // consumes part of the remaining prepayment, in that order.
                PrintReceiptLine(item.NameProduct, item.ResultSum, item.Discount, item.Increase, taxGroup, singlePrice, quantity, ref prepaymentSum);

                foreach (var modifier in item.Modifiers)
                {
                    taxGroup = string.IsNullOrEmpty(modifier.TaxId) ? "Б" : modifier.TaxId;
                    quantity = SalesHelper.DecimalToFormattedStrings(modifier.Amount, "F3");
                    singlePrice = SalesHelper.DecimalToFormattedStrings(modifier.Price, "F2");
                    PrintReceiptLine(modifier.NameProduct, modifier.ResultSum, modifier.Discount, modifier.Increase, taxGroup, singlePrice, quantity, ref prepaymentSum);
                }
                FiscalCommand(() => ExecuteReceipt.ReceiptDividerLine(_fP));
            }
        }

        private void SetDiscountOrIncrease(decimal? saleSum, decimal saleIncrease, decimal saleDiscount, string taxGroup,
            string singlePrice, string quantity, string firstPartName, string secondPartName, ref decimal prepaymentSum)
        {
            _log.StartMethod();
            // While prepayment remains, this line absorbs as much of it as its sum allows. For
            // example, prepayment 30 and a line of 20 send a correction of -20 and leave 10; a
            // next line of 15 takes 10 and leaves 0. A null saleSum absorbs nothing. With no
            // increase, the amount from GetDiscountOrIncreaseAmount is added to the correction;
            // with an increase, only the prepayment part is sent.
            if (prepaymentSum != decimal.Zero)
            {
                var prepaymentSumForItem = Math.Min(prepaymentSum, saleSum ?? decimal.Zero);
                prepaymentSum -= prepaymentSumForItem;

                var modifiedPrepaymentSum = -prepaymentSumForItem;

                SalesHelper.GetDiscountOrIncreaseAmount(saleIncrease, saleDiscount, out var discountOrIncreaseAmount);
                var correctionSum = SalesHelper.DecimalToFormattedStrings(saleIncrease == decimal.Zero
                    ? modifiedPrepaymentSum + discountOrIncreaseAmount
                    : modifiedPrepaymentSum, "F2");
                FiscalCommand(() => ExecuteReceipt.SaleDiscountOrIncrease(_fP, firstPartName, secondPartName, taxGroup, singlePrice, quantity, correctionSum));
            }
            else if (saleDiscount > decimal.Zero || saleIncrease > decimal.Zero)
            {
                // Without prepayment, the correction is just the discount or increase amount. If
                // neither value is positive, no command is sent.
                SalesHelper.GetDiscountOrIncreaseAmount(saleIncrease, saleDiscount, out var discountOrIncreaseAmount);
                var correctionSum = SalesHelper.DecimalToFormattedStrings(discountOrIncreaseAmount, "F2");
                FiscalCommand(() => ExecuteReceipt.SaleDiscountOrIncrease(_fP, firstPartName, secondPartName, taxGroup, singlePrice, quantity, correctionSum));
            }
            _log.FinishMethod();
        }

        private void ProceedSalesSummary(ChequeTask chequeTask, bool isPaymentTypeFastReplacement)
        {
            _log.StartMethod();
            var prepaymentSum = chequeTask.PrepaymentSum;

            var currentGuestName = string.Empty;
            var orderedSales = chequeTask.Sales;
            
            // With guest names on, sales are sorted by GuestName so that each guest's lines sit
            // together. Lines for the same guest keep their original order because OrderBy is
            // stable.
            if (NeedPrintGuestName)
                orderedSales = chequeTask.Sales.OrderBy(x => x.GuestName).ToList();
                
            foreach (var sale in orderedSales)
            {
                _log.DebugInfo("sale", sale);
                // A sale that fails validation cancels the receipt immediately and aborts with
                // UnknownTaxRateString, so no later lines are printed.
                if (!SalesValidator.ValidateSale(sale, isPaymentTypeFastReplacement))
                {
                    PluginHelpers.Debug(PluginContext.Log, string.Format("{0} {1} ({2}):: TaxId not configured for position {3}", System.Reflection.MethodBase.GetCurrentMethod().Name, DeviceId, DeviceName, sale.Name));
                    ExecuteReceipt.ReceiptCancel(_fP);
                    throw new PaymentActionFailedException(Resource.UnknownTaxRateString, false);
                }

                // The tax group comes from PluginTaxHelpers, using PARTIAL_PAYMENT_VAT_DEFAULT,
                // rather than from the "Б" fallback of the detailed path.
                var taxGroup = PluginTaxHelpers.GetTaxGroup(chequeTask, PARTIAL_PAYMENT_VAT_DEFAULT, sale);

                var singlePrice = SalesHelper.DecimalToFormattedStrings(sale.Price, "F2");
                var quantity = SalesHelper.DecimalToFormattedStrings(sale.Amount, "F3");

                if (NeedPrintGuestName)
                {
                    // currentGuestName holds the previous sale's guest, or is empty before the
                    // first sale. It is passed in before being updated to the current guest.
                    PrintGuestName(currentGuestName, sale);
                    
                    currentGuestName = sale.GuestName;
                }

                // A null sale sum is passed as zero.
                PrintReceiptLine(sale.Name, sale.Sum ?? decimal.Zero, sale.DiscountSum, sale.IncreaseSum, taxGroup, singlePrice, quantity, ref prepaymentSum);
            }
            _log.FinishMethod();
        }
    }
}
