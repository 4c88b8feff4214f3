/*
 * Wraps single commands of the CFD_BGR fiscal-device driver as static methods that each return an
 * int status, with every command addressed by its name string. Each method runs the same sequence.
 * It gives up with -1 if the driver object is null or not connected, sets each named input
 * parameter, executes the named command, and then copies named output parameters into the caller's
 * ref strings. The first step that returns nonzero stops the sequence, and the method returns the
 * driver's lastError_Code. Exceptions become -1. The only state shared between calls is the driver
 * object the caller passes in.
 */
using System;
using System.Reflection;
using FP3530;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands
{
    /// <summary>
    /// Holds only static wrappers, so no instance is created and each call depends only on its
    /// arguments and the driver's state.
    /// </summary>
    internal class ExecuteReceipt : BaseExecuteReceipt
    {
        /// <summary>
        /// Runs the subtotal command with the ToPrint and ToDisplay flags passed through as
        /// strings, then reads the subtotal and the sums for tax groups A to H into the ref
        /// arguments in that order. If reading SumTaxGroupC fails, for example, Subtotal, A and B
        /// are already filled, and D to H are left as the caller passed them.
        /// </summary>
        public static int ReceiptSubtotal(CFD_BGR myFP, string toPrint, string toDisplay, ref string subtotal,
            ref string sumTaxGroupA, ref string sumTaxGroupB, ref string sumTaxGroupC, ref string sumTaxGroupD,
            ref string sumTaxGroupE, ref string sumTaxGroupF, ref string sumTaxGroupG, ref string sumTaxGroupH)
        {
            // -1 covers every case where the device was not asked at all: a null driver, no
            // connection, or an exception.
            var result = -1;

            if (myFP == null)
                return result;

            try
            {
                // The check sits inside the try, so an exception raised while reading the
                // connection flag is also turned into -1 and logged.
                if (!myFP.connected_ToDevice)
                    return result;

                // A setter's nonzero return is not passed on itself; the driver's lastError_Code
                // is returned instead, so callers always get the driver's error number.
                if (myFP.set_InputParam_ByName("051_receipt_Subtotal", "ToPrint",
                        toPrint) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("051_receipt_Subtotal", "ToDisplay",
                        toDisplay) != 0)
                {
                    return myFP.lastError_Code;
                }

                // Execution starts only after both inputs are accepted, and outputs are read only
                // after execution returns zero.
                if (myFP.execute_Command_ByName("051_receipt_Subtotal") != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "Subtotal", ref subtotal) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "SumTaxGroupA",
                        ref sumTaxGroupA) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "SumTaxGroupB",
                        ref sumTaxGroupB) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "SumTaxGroupC",
                        ref sumTaxGroupC) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "SumTaxGroupD",
                        ref sumTaxGroupD) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "SumTaxGroupE",
                        ref sumTaxGroupE) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "SumTaxGroupF",
                        ref sumTaxGroupF) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "SumTaxGroupG",
                        ref sumTaxGroupG) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("051_receipt_Subtotal", "SumTaxGroupH",
                        ref sumTaxGroupH) != 0)
                { return myFP.lastError_Code; }

                // Reached only when every call returned zero; the driver's current lastError_Code
                // becomes the result rather than a literal 0.
                result = myFP.lastError_Code;
            }
            catch (Exception e)
            {
                result = -1;
                // Only the method name and exception message are logged, not the stack trace.
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Registers one sale line. The two text rows, tax group, unit price and quantity are
        /// passed as strings exactly as given, with no formatting or validation in this method.
        /// </summary>
        public static int Sale(CFD_BGR myFP, string textRow1, string textRow2, string taxGroup, string singlePrice,
            string quantity)
        {
            // The debug trace lists textRow1, taxGroup, singlePrice and quantity; textRow2 is not
            // included.
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + @"(""_fP"", " + textRow1 + ", "
                                                   + taxGroup + ", " + singlePrice + ", " + quantity + ")");
            var result = -1;

            if (myFP == null)
                return result;

            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.set_InputParam_ByName("049_receipt_Sale", "TextRow1", textRow1) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("049_receipt_Sale", "TextRow2", textRow2) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("049_receipt_Sale", "TaxGroup", taxGroup) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("049_receipt_Sale", "SinglePrice", singlePrice) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("049_receipt_Sale", "Quantity", quantity) != 0)
                {
                    return myFP.lastError_Code;
                }

                // The sale command has no outputs read back, so the status code is the caller's
                // only result.
                if (myFP.execute_Command_ByName("049_receipt_Sale") != 0)
                { return myFP.lastError_Code; }

                result = myFP.lastError_Code;
            }
            catch (Exception e)
            {
                result = -1;
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Takes the same five inputs as Sale plus Abs and sends them to 049_receipt_Sale_CBySum
        /// instead of 049_receipt_Sale. The abs string is forwarded unchanged, so its sign and
        /// format are whatever the caller supplies.
        /// </summary>
        public static int SaleDiscountOrIncrease(CFD_BGR myFP, string textRow1, string textRow2, string taxGroup, string singlePrice,
            string quantity, string abs)
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + @"(""_fP"", " + textRow1 + ", "
                                                   + taxGroup + ", " + singlePrice + ", " + quantity + ", " + abs + ")");

            var result = -1;
            if (myFP == null)
                return result;

            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.set_InputParam_ByName("049_receipt_Sale_CBySum", "TextRow1",
                        textRow1) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("049_receipt_Sale_CBySum", "TextRow2",
                        textRow2) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("049_receipt_Sale_CBySum", "TaxGroup",
                        taxGroup) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("049_receipt_Sale_CBySum",
                        "SinglePrice", singlePrice) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("049_receipt_Sale_CBySum",
                        "Quantity", quantity) != 0)
                {
                    return myFP.lastError_Code;
                }

                // Abs is the last input set; if any earlier setter failed, it is never sent and
                // the command does not run.
                if (myFP.set_InputParam_ByName("049_receipt_Sale_CBySum",
                        "Abs", abs) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.execute_Command_ByName("049_receipt_Sale_CBySum") != 0)
                { return myFP.lastError_Code; }

                // As in the other wrappers, success yields the driver's lastError_Code read after
                // execution.
                result = myFP.lastError_Code;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + e.Message);
                result = -1;
            }

            return result;
        }


        /// <summary>
        /// Prints a separating line. When the caller omits lineType it is the string "1"; any other
        /// value is forwarded without checking.
        /// </summary>
        public static int ReceiptDividerLine(CFD_BGR myFP, string lineType = "1")
        {
            var result = -1;
            if (myFP == null)
                return result;
            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.set_InputParam_ByName("092_receipt_Separating_Line", "LineType", lineType) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.execute_Command_ByName("092_receipt_Separating_Line") != 0)
                {
                    return myFP.lastError_Code;
                }
                result = myFP.lastError_Code;
            }
            catch (Exception)
            {
                // Unlike most methods here, an exception becomes -1 without any log entry.
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Sends one text line with 054_receipt_Fiscal_Text. PrintTextAfterTotal in
        /// ExecuteReceiptFiscal runs the same command and input, but also traces the text and logs
        /// exceptions.
        /// </summary>
        public static int ReceiptFiscalText(CFD_BGR myFP, string inputText)
        {
            var result = -1;
            if (myFP == null)
                return result;
            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.set_InputParam_ByName("054_receipt_Fiscal_Text", "InputText",
                        inputText) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.execute_Command_ByName("054_receipt_Fiscal_Text") != 0)
                {
                    return myFP.lastError_Code;
                }

                result = myFP.lastError_Code;
            }
            catch (Exception)
            {
                // As in ReceiptDividerLine, exceptions give -1 with nothing logged.
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Sends one payment. paidMode and inputAmount go in, and after execution deviceCode and
        /// outputAmount come back through the ref arguments. These output names start lowercase,
        /// unlike the other commands' outputs, and are looked up by these exact strings.
        /// </summary>
        public static int PrintPayment(CFD_BGR myFP, string paidMode, string inputAmount, ref string deviceCode, ref string outputAmount)
        {
            // The trace shows the payment mode and amount exactly as passed.
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + @"(""_fP"", " + paidMode + ", " + inputAmount + ")");
            var result = -1;

            if (myFP == null)
                return result;

            try
            {
                if (!myFP.connected_ToDevice)
                    return result;
                if (myFP.set_InputParam_ByName("053_receipt_Total_PAmountWithoutText",
                    "PaidMode", paidMode) != 0)
                    return myFP.lastError_Code;
                if (myFP.set_InputParam_ByName("053_receipt_Total_PAmountWithoutText",
                    "InputAmount", inputAmount) != 0)
                    return myFP.lastError_Code;

                if (myFP.execute_Command_ByName("053_receipt_Total_PAmountWithoutText") != 0)
                    return myFP.lastError_Code;
                // If deviceCode cannot be read, outputAmount is not attempted and keeps the
                // caller's value.
                if (myFP.get_OutputParam_ByName("053_receipt_Total_PAmountWithoutText",
                    "deviceCode", ref deviceCode) != 0)
                    return myFP.lastError_Code;
                if (myFP.get_OutputParam_ByName("053_receipt_Total_PAmountWithoutText",
                    "outputAmount", ref outputAmount) != 0)
                    return myFP.lastError_Code;
                result = myFP.lastError_Code;
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + ex.Message);
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Kicks out the cash drawer. mSec is forwarded as a string, so a value like "200" reaches
        /// the driver unchanged, and no range check is done here.
        /// </summary>
        public static int OpenDrawer(CFD_BGR myFP, string mSec)
        {
            var result = -1;
            if (myFP == null)
                return result;
            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.set_InputParam_ByName("106_receipt_Drawer_KickOut", "mSec", mSec) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.execute_Command_ByName("106_receipt_Drawer_KickOut") != 0)
                {
                    return myFP.lastError_Code;
                }
                result = myFP.lastError_Code;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + e.Message);
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Closes the receipt with 056_receipt_Fiscal_Close, which takes no inputs, then reads
        /// AllReceiptCount and then FiscalReceiptCount. Exceptions go to _log.DebugError rather
        /// than PluginContext.Log.
        /// </summary>
        public static int Close(CFD_BGR myFP, ref string allReceiptCount, ref string fiscalReceiptCount)
        {
            var result = -1;
            if (myFP == null)
                return result;
            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.execute_Command_ByName("056_receipt_Fiscal_Close") != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.get_OutputParam_ByName("056_receipt_Fiscal_Close", "AllReceiptCount",
                    ref allReceiptCount) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("056_receipt_Fiscal_Close", "FiscalReceiptCount",
                    ref fiscalReceiptCount) != 0)
                { return myFP.lastError_Code; }

                result = myFP.lastError_Code;
            }
            catch (Exception e)
            {
                result = -1;
                _log.DebugError(e);
            }

            return result;
        }

        /// <summary>
        /// Cancels with 060_receipt_Fiscal_Cancel, which takes no inputs. StartMethod runs first,
        /// but FinishMethod runs only on paths that reach the end. The early returns for a null or
        /// disconnected driver and for a failed execute skip it.
        /// </summary>
        public static int ReceiptCancel(CFD_BGR myFP)
        {
            _log.StartMethod();
            var result = -1;
            if (myFP == null)
                return result;
            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.execute_Command_ByName("060_receipt_Fiscal_Cancel") != 0)
                {
                    return myFP.lastError_Code;
                }
                result = myFP.lastError_Code;
            }
            catch (Exception e)
            {
                result = -1;
                _log.DebugError(e);
            }
            // Logs the final status, including -1 from a caught exception.
            _log.FinishMethod(@"Result is", result);
            return result;
        }

        /// <summary>
        /// Sends StartValue and EndValue, then reads back Value_Start, Value_End and Value_Current.
        /// The caller therefore gets the range as the device reports it after the command, plus the
        /// current value.
        /// </summary>
        public static int SetInvoiceRange(CFD_BGR myFP, string StartValue, string EndValue,
            ref string Value_Start, ref string Value_End, ref string Value_Current)
        {
            var result = -1;

            if (myFP == null)
                return result;

            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.set_InputParam_ByName("066_config_Set_InvoiceRange", "StartValue", StartValue) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("066_config_Set_InvoiceRange", "EndValue", EndValue) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.execute_Command_ByName("066_config_Set_InvoiceRange") != 0)
                    return myFP.lastError_Code;

                // Outputs are read in start, end, current order; a failure stops reading, and the
                // later ref arguments keep the caller's values.
                if (myFP.get_OutputParam_ByName("066_config_Set_InvoiceRange", "Value_Start", ref Value_Start) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("066_config_Set_InvoiceRange", "Value_End", ref Value_End) != 0)
                { return myFP.lastError_Code; }

                if (myFP.get_OutputParam_ByName("066_config_Set_InvoiceRange", "Value_Current", ref Value_Current) != 0)
                { return myFP.lastError_Code; }

                result = myFP.lastError_Code;

            }
            catch (Exception e)
            {
                result = -1;
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + e.Message);
            }

            return result;
        }


    }
}
