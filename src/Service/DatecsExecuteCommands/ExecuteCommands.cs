/*
 * Wraps named commands of a CFD_BGR fiscal device object in static methods that each return an int
 * status. Most methods follow one sequence: return -1 for a null or disconnected device, set the
 * named input parameters, execute the command by name, then copy named output parameters into ref
 * strings. The first driver call that returns nonzero ends the method with myFP.lastError_Code.
 * Any exception is caught and becomes -1. CmdCommand is the exception to this pattern: it sends a
 * numeric command with a raw input string and does no null or connection check.
 */
using System;
using System.Reflection;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using FP3530;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.DatecsExecuteCommands
{
    /// <summary>
    /// Holds only static helpers and no fields of its own, so the device object is passed to every
    /// call. Logging uses _log, which is not declared in this class, and PluginContext.Log.
    /// </summary>
    class ExecuteCommands : BaseExecuteReceipt
    {
        /// <summary>
        /// Runs "070_info_Get_CashIn_CashOut", which takes no inputs, and fills four ref strings
        /// from its outputs. Of all the methods here, only this one and CmdCommand bracket their
        /// work with StartMethod and FinishMethod.
        /// </summary>
        public static int GetCashInfo(CFD_BGR myFP, ref string errorCode, ref string cashSum, ref string servIn, ref string servOut)
        {
            _log.StartMethod();
            int result = -1;
            // errorCode is cleared before the null check, so even a -1 return for a null device
            // leaves it empty. cashSum, servIn and servOut keep whatever the caller passed until
            // their own read succeeds.
            errorCode = "";

            // The braced block that follows is a plain nested block, not the body of this if. The
            // if ends at its return.
            if (myFP == null) return result;
            {
                try
                {
                    // A disconnected device also yields -1, the same as a null device. Driver
                    // failures are reported through lastError_Code instead.
                    if (!myFP.connected_ToDevice) return result;
                    // Outputs are read only after the command has executed without error. Every
                    // call names the same command string, so renaming it means changing all five
                    // calls together.
                    if (myFP.execute_Command_ByName("070_info_Get_CashIn_CashOut") != 0) return myFP.lastError_Code;
                    if (myFP.get_OutputParam_ByName("070_info_Get_CashIn_CashOut", "CashSum", ref cashSum) != 0) return myFP.lastError_Code;
                    if (myFP.get_OutputParam_ByName("070_info_Get_CashIn_CashOut", "ServIn", ref servIn) != 0) return myFP.lastError_Code;
                    if (myFP.get_OutputParam_ByName("070_info_Get_CashIn_CashOut", "ServOut", ref servOut) != 0) return myFP.lastError_Code;
                    // Outputs are read in a fixed order. For example, if the ServIn read fails,
                    // cashSum is already filled, while servIn, servOut and errorCode stay as they
                    // were.
                    if (myFP.get_OutputParam_ByName("070_info_Get_CashIn_CashOut", "ErrorCode", ref errorCode) != 0) return myFP.lastError_Code;
                    // The success result is not a hard-coded 0. It is whatever lastError_Code
                    // holds after the last read.
                    result = myFP.lastError_Code;
                }
                catch (Exception ex)
                {
                    // An exception returns the same -1 as a null or disconnected device, so the
                    // caller cannot tell these three cases apart from the return value.
                    result = -1;
                    _log.DebugError(ex);
                }
            }
            _log.FinishMethod();
            return result;
        }

        /// <summary>
        /// Sets the single "InputText" parameter, then executes "042_receipt_NonFiscal_Text". There
        /// are no outputs to read. The text is passed to the driver unchanged, with no length or
        /// content check here.
        /// </summary>
        public static int ReceiptNonFiscalText(CFD_BGR myFP, string inputText)
        {
            int result = -1;
            if (myFP == null) return result;
            {
                try
                {
                    if (!myFP.connected_ToDevice) return result;
                    // If setting the input fails, the method returns before the command runs, so
                    // no text is sent.
                    if (myFP.set_InputParam_ByName("042_receipt_NonFiscal_Text", "InputText", inputText) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.execute_Command_ByName("042_receipt_NonFiscal_Text") != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    result = myFP.lastError_Code;
                }
                catch (Exception ex)
                {
                    _log.DebugError(ex);
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the caller's option to "076_info_Get_FTransactionStatus" and returns Open, Items,
        /// Amount and Tender as raw strings, without parsing them. A failure partway through leaves
        /// the earlier ref values filled and the later ones unchanged.
        /// </summary>
        public static int TransactionStatus(CFD_BGR myFP, string option, ref string open, ref string items, ref string amount, ref string tender)
        {
            int result = -1;
            if (myFP == null) return result;
            {
                try
                {
                    if (!myFP.connected_ToDevice) return result;
                    // The input must be set before execute_Command_ByName, because the command
                    // runs with whatever parameters were set at that point.
                    if (myFP.set_InputParam_ByName("076_info_Get_FTransactionStatus", "Option", option) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.execute_Command_ByName("076_info_Get_FTransactionStatus") != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("076_info_Get_FTransactionStatus", "Open", ref open) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("076_info_Get_FTransactionStatus", "Items", ref items) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("076_info_Get_FTransactionStatus", "Amount", ref amount) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("076_info_Get_FTransactionStatus", "Tender", ref tender) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    result = myFP.lastError_Code;
                }
                catch (Exception ex)
                {
                    _log.DebugError(ex);
                    result = -1;
                }
            }
            return result;
        }
        /// <summary>
        /// Sends a numeric command code and an input string through execute_Command. The reply
        /// comes back in outputValue.
        /// </summary>
        public static int CmdCommand(CFD_BGR myFP, int cmd, string inputValue, ref string outputValue)
        {
            // The log text contains the literal "_fP" and neither calls nor checks myFP. Only the
            // cmd number and the input value come from the arguments.
            _log.StartMethod($"(\"_fP\", {cmd}, : {inputValue})");
            // result starts at 0 rather than -1, so a successful call returns 0 instead of
            // lastError_Code.
            int result = 0;
            try
            {
                // There is no null or connection guard. If myFP is null, this call throws
                // NullReferenceException, which the catch below turns into -1.
                if (myFP.execute_Command(cmd, inputValue, ref outputValue) != 0)
                {
                    // A failed command returns lastError_Code directly from inside the try.
                    return myFP.lastError_Code;
                }
            }
            catch (Exception ex)
            {
                _log.DebugError(ex);
                result = -1;
            }
            _log.FinishMethod();
            return result;
        }

        /// <summary>
        /// Writes the device clock through "061_config_Set_DateTime". The parameter named DateTime
        /// hides the System.DateTime type inside this method. The string is passed as given, and
        /// its format is not checked here.
        /// </summary>
        public static int SetDateTime(CFD_BGR myFP, string DateTime)
        {
            int result = -1;
            if (myFP == null) return result;
            {
                try
                {
                    if (!myFP.connected_ToDevice) return result;
                    if (myFP.set_InputParam_ByName("061_config_Set_DateTime", "DateTime", DateTime) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    // The clock only changes if the execute step succeeds. A failure in the set
                    // step leaves the device untouched.
                    if (myFP.execute_Command_ByName("061_config_Set_DateTime") != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    result = myFP.lastError_Code;
                }
                catch (Exception ex)
                {
                    _log.DebugError(ex);
                    result = -1;
                }
            }
            return result;
        }
        /// <summary>
        /// Sends Option to "065_info_Get_AdditionalDailyInfo_01" and reads eight sums, SumA through
        /// SumH, in alphabetical order into the ref strings. If the read of SumE fails, for
        /// example, SumA to SumD are filled and SumE to SumH are unchanged.
        /// </summary>
        public static int GetAdditionalDailyInfo(CFD_BGR myFP, string Option, ref string SumA, ref string SumB, ref string SumC, ref string SumD, ref string SumE, ref string SumF, ref string SumG, ref string SumH)
        {
            int result = -1;
            if (myFP == null) return result;
            {
                try
                {
                    if (!myFP.connected_ToDevice) return result;
                    // Option is sent unchanged. Which values are valid is left to the device.
                    if (myFP.set_InputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "Option", Option) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.execute_Command_ByName("065_info_Get_AdditionalDailyInfo_01") != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "SumA", ref SumA) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "SumB", ref SumB) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "SumC", ref SumC) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "SumD", ref SumD) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "SumE", ref SumE) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "SumF", ref SumF) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "SumG", ref SumG) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("065_info_Get_AdditionalDailyInfo_01", "SumH", ref SumH) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    result = myFP.lastError_Code;
                }
                catch (Exception ex)
                {
                    // Unlike the _log.DebugError calls above, this logs only the method name and
                    // the exception message, not the full exception.
                    PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + ex.Message);
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// Executes "103_receipt_Current_Info" and reads eleven outputs, but only InvNumber reaches
        /// the caller. The other ten go into locals that are discarded.
        /// </summary>
        public static int GetCurrentInfo(CFD_BGR myFP, ref string InvNumber)
        {
            // These locals only receive the outputs. Each read must still succeed, because a
            // failure on any of them returns the error code before InvNumber is read.
            string Canvd = "";
            string TaxA = "";
            string TaxB = "";
            string TaxC = "";
            string TaxD = "";
            string TaxE = "";
            string TaxF = "";
            string TaxG = "";
            string TaxH = "";
            string Inv = "";
            int result = -1;
            if (myFP == null) return result;
            {
                try
                {
                    if (!myFP.connected_ToDevice) return result;
                    if (myFP.execute_Command_ByName("103_receipt_Current_Info") != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "CanVd", ref Canvd) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "TaxA", ref TaxA) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "TaxB", ref TaxB) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "TaxC", ref TaxC) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "TaxD", ref TaxD) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "TaxE", ref TaxE) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "TaxF", ref TaxF) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "TaxG", ref TaxG) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "TaxH", ref TaxH) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "Inv", ref Inv) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    // InvNumber is read last, so it is filled only when all ten earlier reads
                    // succeeded.
                    if (myFP.get_OutputParam_ByName("103_receipt_Current_Info", "InvNumber", ref InvNumber) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    result = myFP.lastError_Code;
                }
                catch (Exception)
                {
                    // This catch neither logs nor exposes the exception, so a failure here leaves
                    // no trace apart from the -1.
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets four inputs on "119_klen_Print_Document", in the order shown, then executes it and
        /// returns the device's fAnswer. Each input is passed as a string, with no validation here.
        /// </summary>
        public static int execute_119_klen_Print_Document(CFD_BGR myFP, string Subcommand_01, string FontSize, string DocumentType, string DocumentNumber, ref string fAnswer)
        {
            int result = -1;
            if (myFP == null) return result;
            {
                try
                {
                    if (!myFP.connected_ToDevice) return result;
                    if (myFP.set_InputParam_ByName("119_klen_Print_Document", "Subcommand_01", Subcommand_01) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.set_InputParam_ByName("119_klen_Print_Document", "FontSize", FontSize) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.set_InputParam_ByName("119_klen_Print_Document", "DocumentType", DocumentType) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.set_InputParam_ByName("119_klen_Print_Document", "DocumentNumber", DocumentNumber) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.execute_Command_ByName("119_klen_Print_Document") != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    // fAnswer is read only after a successful execute. If any input or the execute
                    // step fails, fAnswer keeps the caller's value.
                    if (myFP.get_OutputParam_ByName("119_klen_Print_Document", "fAnswer", ref fAnswer) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    result = myFP.lastError_Code;
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + ex.Message);
                    result = -1;
                }
            }
            return result;
        }
        /// <summary>
        /// Follows the same sequence as execute_119_klen_Print_Document, but replaces
        /// DocumentNumber with StartNumber and EndNumber for "119_klen_Print_DocsInRange". This
        /// code does not check that StartNumber is not greater than EndNumber.
        /// </summary>
        public static int execute_119_klen_Print_DocsInRange(CFD_BGR myFP, string Subcommand_01, string FontSize, string DocumentType, string StartNumber, string EndNumber, ref string fAnswer)
        {
            int result = -1;
            if (myFP == null) return result;
            {
                try
                {
                    if (!myFP.connected_ToDevice) return result;
                    if (myFP.set_InputParam_ByName("119_klen_Print_DocsInRange", "Subcommand_01", Subcommand_01) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.set_InputParam_ByName("119_klen_Print_DocsInRange", "FontSize", FontSize) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.set_InputParam_ByName("119_klen_Print_DocsInRange", "DocumentType", DocumentType) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.set_InputParam_ByName("119_klen_Print_DocsInRange", "StartNumber", StartNumber) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.set_InputParam_ByName("119_klen_Print_DocsInRange", "EndNumber", EndNumber) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    // All five inputs must be set before this execute. A failure on any of them
                    // returns before the command runs.
                    if (myFP.execute_Command_ByName("119_klen_Print_DocsInRange") != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.get_OutputParam_ByName("119_klen_Print_DocsInRange", "fAnswer", ref fAnswer) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    result = myFP.lastError_Code;
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + ex.Message);
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets FromDate and ToDate on "079_report_FMByDateRange_Short" and executes it. The
        /// command has no outputs, so the return code is the only result.
        /// </summary>
        public static int execute_079_report_FMByDateRange_Short(CFD_BGR myFP, string FromDate, string ToDate)
        {
            int result = -1;
            if (myFP == null) return result;
            {
                try
                {
                    if (!myFP.connected_ToDevice) return result;
                    if (myFP.set_InputParam_ByName("079_report_FMByDateRange_Short", "FromDate", FromDate) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.set_InputParam_ByName("079_report_FMByDateRange_Short", "ToDate", ToDate) != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    if (myFP.execute_Command_ByName("079_report_FMByDateRange_Short") != 0)
                    {
                        return myFP.lastError_Code;
                    }
                    // As in the other wrappers, success returns the current lastError_Code rather
                    // than a fixed 0.
                    result = myFP.lastError_Code;
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " :: " + ex.Message);
                    result = -1;
                }
            }
            return result;
        }
    }
}
