/*
 * Wraps FP3530 fiscal printer library commands for invoice receipts: opening an invoice receipt,
 * printing client details, opening a storno (refund) invoice and reading the invoice number range.
 * Each method follows the same protocol on the CFD_BGR object. It sets each input parameter of one
 * named command, executes that command, then reads its output parameters into ref strings. A
 * method returns -1 when the printer object is null, not connected, or throws. It returns the
 * library's lastError_Code when a set, execute or checked read reports nonzero. Otherwise it
 * returns a success value: a literal 0 in Open and lastError_Code in the others.
 */
using FP3530;
using System;
using System.Reflection;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands
{
    /// <summary>
    /// All members are static and take the printer object as an argument. _log, used by
    /// PrintClientInfo, is inherited from BaseExecuteReceipt.
    /// </summary>
    internal class ExecuteReceiptInvoice : BaseExecuteReceipt
    {
        /// <summary>
        /// This command opens a fiscal receipt.
        /// </summary>
        public static int Open(CFD_BGR myFP, string operatorNumber, string operatorPassword, string tillNumber, string invoice, string UNP, ref string allReceiptCount, ref string fiscalReceiptCount)
        {
            // The password argument is replaced by asterisks in the debug trace, while every other
            // argument is logged as given.
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + "(\"_fP\", " + operatorNumber + ", " + "***" + ", " + tillNumber + ", " + invoice + ", " + UNP + ")");
            // -1 is this plugin's own failure code, returned for a null printer, a missing
            // connection or an exception.
            var result = -1;
            if (myFP == null)
            {
                return result;
            }
            try
            {
                // The connection check comes before any parameter is set, so a disconnected
                // printer returns -1 without any command call on the library.
                if (!myFP.connected_ToDevice)
                {
                    return result;
                }

                // Each input is set by command name and parameter name, and the first nonzero
                // status returns lastError_Code at once. For example, if TillNumber is rejected,
                // UNP and Invoice are never set and the command never runs. UNP is set before
                // Invoice, the reverse of the signature order.
                if (myFP.set_InputParam_ByName("048_receipt_Invoice_Open", "OperatorNumber", operatorNumber) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("048_receipt_Invoice_Open", "OperatorPassword", operatorPassword) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("048_receipt_Invoice_Open", "TillNumber", tillNumber) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("048_receipt_Invoice_Open", "UNP", UNP) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("048_receipt_Invoice_Open", "Invoice", invoice) != 0)
                {
                    return myFP.lastError_Code;
                }

                // The command runs only after all five inputs are accepted. A failure here returns
                // the library's error code, and the ref counters keep the values the caller passed
                // in.
                if (myFP.execute_Command_ByName("048_receipt_Invoice_Open") != 0)
                {
                    return myFP.lastError_Code;
                }

                //Return result with error code from the device
                myFP.get_OutputParam_ByName("048_receipt_Invoice_Open", "AllReceiptCount", ref allReceiptCount);
                // The status of both output reads is ignored and 0 is returned, so the return
                // value does not show whether the counters were actually read.
                myFP.get_OutputParam_ByName("048_receipt_Invoice_Open", "FiscalReceiptCount", ref fiscalReceiptCount);
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised after the command ran, is logged with its
                // message only and mapped to -1.
                result = -1;
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Prints buyer and seller details on an invoice receipt through the inherited _log with
        /// start and finish entries. The finish entry is written only when control reaches the end,
        /// so every early error return skips it. None of the arguments is masked in the start
        /// entry.
        /// </summary>
        public static int PrintClientInfo(CFD_BGR myFP, string EIKType, string EIK, string sellerName, string receiverName, string ClientName, string TaxNo, string Address1)
        {
            _log.StartMethod("(\"_fP\", " + EIKType + ", " + EIK + ", " + sellerName + ", " + receiverName + ", " + ClientName + ", " + TaxNo + ", " + Address1 + ")");
            var result = -1;
            if (myFP == null)
            {
                return result;
            }
            try
            {
                if (!myFP.connected_ToDevice)
                {
                    return result;
                }
                // Seven inputs are set in signature order, and each one stops the sequence at the
                // first nonzero status.
                if (myFP.set_InputParam_ByName("057_receipt_PrintClientInfo_06", "EIKType", EIKType) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("057_receipt_PrintClientInfo_06", "EIK", EIK) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("057_receipt_PrintClientInfo_06", "SellerName", sellerName) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("057_receipt_PrintClientInfo_06", "ReceiverName", receiverName) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("057_receipt_PrintClientInfo_06", "ClientName", ClientName) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("057_receipt_PrintClientInfo_06", "TaxNo", TaxNo) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("057_receipt_PrintClientInfo_06", "Address1", Address1) != 0)
                {
                    return myFP.lastError_Code;
                }

                // After a successful execute, the result is taken from lastError_Code rather than
                // a fixed 0.
                if (myFP.execute_Command_ByName("057_receipt_PrintClientInfo_06") != 0)
                {
                    return myFP.lastError_Code;
                }

                //Return result with error code from the device
                result = myFP.lastError_Code;
            }
            catch (Exception ex)
            {
                // DebugError receives the whole exception object, whereas Open and
                // RefundInvoiceOpen log only its message.
                result = -1;
                _log.DebugError(ex);
            }
            _log.FinishMethod("Result is", result);
            return result;
        }

        /// <summary>
        /// Opens a storno invoice receipt that refers to an earlier document through the Storno_*
        /// fields and returns the receipt counters through the two ref strings. OperatorPassword is
        /// masked in the trace, as in Open.
        /// </summary>
        public static int RefundInvoiceOpen(CFD_BGR myFP, string OperatorNumber, string OperatorPassword, string TillNumber, string InvoiceNumber, string UNP,
                                            string Storno_Type, string Storno_DocumentNumber, string Storno_UNP, string Storno_DateTime, string Storno_FMNumber, string Storno_Reason, ref string AllReceiptCount, ref string StornoReceiptCount)
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + "(\"_fP\", " + OperatorNumber + ", " + "***" + ", " + TillNumber + ", " + InvoiceNumber + ", " + UNP + ", " + Storno_Type + ", " + Storno_DocumentNumber + ", " + Storno_UNP + ", " + Storno_DateTime + ", " + Storno_FMNumber + ", " + Storno_Reason + ")");
            var result = -1;
            if (myFP == null)
            {
                return result;
            }
            try
            {
                if (!myFP.connected_ToDevice)
                {
                    return result;
                }
                // Eleven inputs are set in the order of the signature, each stopping at the first
                // nonzero status, so a rejected Storno_Type leaves the five later Storno fields
                // unset.
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "OperatorNumber", OperatorNumber) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "OperatorPassword", OperatorPassword) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "TillNumber", TillNumber) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "InvoiceNumber", InvoiceNumber) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "UNP", UNP) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "Storno_Type", Storno_Type) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "Storno_DocumentNumber", Storno_DocumentNumber) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "Storno_UNP", Storno_UNP) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "Storno_DateTime", Storno_DateTime) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "Storno_FMNumber", Storno_FMNumber) != 0)
                {
                    return myFP.lastError_Code;
                }
                if (myFP.set_InputParam_ByName("046_receipt_StornoOpen_A16", "Storno_Reason", Storno_Reason) != 0)
                {
                    return myFP.lastError_Code;
                }

                // Unlike Open, the output reads below are checked. If AllReceiptCount cannot be
                // read, StornoReceiptCount is not attempted and its ref value stays as passed in.
                if (myFP.execute_Command_ByName("046_receipt_StornoOpen_A16") != 0)
                {
                    return myFP.lastError_Code;
                }

                //Return result with error code from the device
                if (myFP.get_OutputParam_ByName("046_receipt_StornoOpen_A16", "AllReceiptCount", ref AllReceiptCount) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.get_OutputParam_ByName("046_receipt_StornoOpen_A16", "StornoReceiptCount", ref StornoReceiptCount) != 0)
                {
                    return myFP.lastError_Code;
                }
                // On the full success path the method returns lastError_Code from the library
                // rather than a literal 0.
                result = myFP.lastError_Code;
            }
            catch (Exception ex)
            {
                result = -1;
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Reads the invoice number range from the device: start, end and current value come back
        /// as strings through the ref parameters. No inputs are set, and nothing is logged except
        /// on an exception.
        /// </summary>
        public static int GetInvoiceRange(CFD_BGR myFP, ref string Value_Start, ref string Value_End, ref string Value_Current)
        {
            var result = -1;
            if (myFP == null)
            {
                return result;
            }
            try
            {
                if (!myFP.connected_ToDevice)
                {
                    return result;
                }

                // The command runs with no inputs. The three outputs are then read in turn, and
                // the first failed read stops the rest, so for example a failed Value_End leaves
                // Value_Current untouched.
                if (myFP.execute_Command_ByName("066_info_Get_InvoiceRange") != 0)
                {
                    return myFP.lastError_Code;
                }

                //Return result with error code from the device
                if (myFP.get_OutputParam_ByName("066_info_Get_InvoiceRange", "Value_Start", ref Value_Start) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.get_OutputParam_ByName("066_info_Get_InvoiceRange", "Value_End", ref Value_End) != 0)
                {
                    return myFP.lastError_Code;
                }

                if (myFP.get_OutputParam_ByName("066_info_Get_InvoiceRange", "Value_Current", ref Value_Current) != 0)
                {
                    return myFP.lastError_Code;
                }

                // Reaching here means the execute and all three reads reported zero, and the
                // library's last error code becomes the return value.
                result = myFP.lastError_Code;
            }
            catch (Exception ex)
            {
                result = -1;
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + ex.Message);
            }
            return result;
        }
    }
}
