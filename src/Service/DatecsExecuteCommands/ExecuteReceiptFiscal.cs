/*
 * Opens receipts on the CFD_BGR fiscal device and prints text on them, following the same pattern
 * as ExecuteReceipt. Each method returns -1 for a null or disconnected driver or an exception.
 * Otherwise it sets the named inputs, executes, reads named outputs into ref strings, and returns
 * lastError_Code at the first nonzero step. OpenRefund and ReceiptOpen share the operator number,
 * password, till number and UNP inputs. OpenRefund adds the Storno_ fields and returns a storno
 * receipt counter where ReceiptOpen returns a fiscal one. Both debug traces write the password as
 * ***.
 */
using System;
using System.Reflection;
using FP3530;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands
{
    internal class ExecuteReceiptFiscal : BaseExecuteReceipt
    {
        /// <summary>
        /// Sets ten inputs in a fixed order: four operator fields, then six storno fields
        /// describing the document being reversed. A failure at any one returns at once, so the
        /// command is never executed with a partial set. Storno values such as storno_DateTime are
        /// strings sent as given, with no formatting applied here.
        /// </summary>
        public static int OpenRefund(CFD_BGR myFP, string operatorNumber, string operatorPassword, string tillNumber, string UNP, string storno_Type,string storno_DocumentNumber,
            string storno_UNP,string storno_DateTime,string storno_FMNumber,string storno_Reason, ref string allReceiptCount, ref string stornoReceiptCount)
        {
            // The password is replaced by *** in the trace; every other input, including
            // storno_Reason, appears as given.
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + @"(""_fP"", " + operatorNumber + ", " + "***" + ", " + tillNumber + ", " + UNP + 
                ", " + storno_Type + ", " + storno_DocumentNumber + ", " +  storno_UNP + ", " + storno_DateTime + ", " + storno_FMNumber + ", " + storno_Reason + ")");
            var result = -1;

            if (myFP == null)
                return result;

            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "OperatorNumber", operatorNumber) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "OperatorPassword",
                    operatorPassword) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "TillNumber",
                    tillNumber) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "UNP", UNP) != 0)
                {
                    return myFP.lastError_Code;
                }
                #region Storno

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "Storno_Type",
                    storno_Type) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "Storno_DocumentNumber",
                    storno_DocumentNumber) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "Storno_UNP",
                    storno_UNP) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "Storno_DateTime",
                    storno_DateTime) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "Storno_FMNumber",
                    storno_FMNumber) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A08", "Storno_Reason",
                    storno_Reason) != 0)
                {
                    return myFP.lastError_Code;
                }

                #endregion
                // Runs only after all ten inputs were accepted.
                if (myFP.execute_Command_ByName("046_receipt_StornoOpen_A08") != 0)
                {
                    return myFP.lastError_Code;
                }

                // AllReceiptCount is read before StornoReceiptCount; if it fails,
                // stornoReceiptCount keeps the caller's value.
                if (myFP.get_OutputParam_ByName("046_receipt_StornoOpen_A08", "AllReceiptCount", ref allReceiptCount) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.get_OutputParam_ByName("046_receipt_StornoOpen_A08", "StornoReceiptCount", ref stornoReceiptCount) != 0)
                {
                    return myFP.lastError_Code;
                }

                result = myFP.lastError_Code;
            }
            catch (Exception e)
            {
                // Only the method name and exception message are logged.
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + e.Message);
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Opens a fiscal receipt with the same four operator inputs as OpenRefund and no storno
        /// fields. It then reads AllReceiptCount and FiscalReceiptCount into the ref arguments in
        /// that order.
        /// </summary>
        public static int ReceiptOpen(CFD_BGR myFP, string operatorNumber, string operatorPassword, string tillNumber, string UNP, ref string allReceiptCount, ref string fiscalReceiptCount)
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + @"(""_fP"", " + operatorNumber + ", " + "***" + ", " + tillNumber + ", " + UNP + @",)");
            var result = -1;

            if (myFP == null)
                return result;

            try
            {
                if (!myFP.connected_ToDevice)
                    return result;

                if (myFP.set_InputParam_ByName("048_receipt_Fiscal_Open", "OperatorNumber", operatorNumber) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("048_receipt_Fiscal_Open", "OperatorPassword", operatorPassword) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("048_receipt_Fiscal_Open", "TillNumber", tillNumber) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.set_InputParam_ByName("048_receipt_Fiscal_Open", "UNP", UNP) != 0)
                {
                    return myFP.lastError_Code;
                }

                // Executes only after all four inputs were accepted; a rejected password, for
                // example, stops the method at its setter.
                if (myFP.execute_Command_ByName("048_receipt_Fiscal_Open") != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.get_OutputParam_ByName("048_receipt_Fiscal_Open", "AllReceiptCount", ref allReceiptCount) != 0)
                { return myFP.lastError_Code; }

                // If AllReceiptCount failed, this read is never attempted and fiscalReceiptCount
                // keeps the caller's value.
                if (myFP.get_OutputParam_ByName("048_receipt_Fiscal_Open", "FiscalReceiptCount", ref fiscalReceiptCount) != 0)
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
        /// Runs the same command and input as ExecuteReceipt.ReceiptFiscalText, but traces the text
        /// first and logs exceptions with the method name.
        /// </summary>
        public static int PrintTextAfterTotal(CFD_BGR myFP, string inputText)
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + @"(""_fP"", " + inputText + @", ");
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

                // Success yields the driver's lastError_Code after execution; nothing is read back
                // from the text command.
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
