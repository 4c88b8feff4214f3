// Stand-in for the printer maker's COM library (FP3530.CFD_BGR) over a simulated fiscal device, not the real one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;

namespace FP3530
{
    public enum TTransportProtocol { None = 0, RS232 = 1, TCPIP = 2 }

    /// <summary>
    /// Library object the plug-in talks to. It keeps the connection settings and the named
    /// input/output parameters; everything the device answers comes from <see cref="FiscalDevice"/>,
    /// whose state is static and outlives the instances. All int results: 0 = OK, else an error
    /// code that is also left in <see cref="lastError_Code"/> / <see cref="lastError_Message"/>.
    /// </summary>
    [ComVisible(true)]
    [ProgId("FP3530.CFD_BGR")]
    public class CFD_BGR
    {
        private static readonly int[] BaudRates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        /// <summary>Named commands: "input params|output params".</summary>
        private static readonly Dictionary<string, string[][]> Commands = new Dictionary<string, string[]>
        {
            ["042_receipt_NonFiscal_Text"] = new[] { "InputText", "" },
            ["046_receipt_StornoOpen_A08"] = new[] { "OperatorNumber OperatorPassword TillNumber UNP Storno_Type Storno_DocumentNumber Storno_UNP Storno_DateTime Storno_FMNumber Storno_Reason", "AllReceiptCount StornoReceiptCount" },
            ["046_receipt_StornoOpen_A16"] = new[] { "OperatorNumber OperatorPassword TillNumber InvoiceNumber UNP Storno_Type Storno_DocumentNumber Storno_UNP Storno_DateTime Storno_FMNumber Storno_Reason", "AllReceiptCount StornoReceiptCount" },
            ["048_receipt_Fiscal_Open"] = new[] { "OperatorNumber OperatorPassword TillNumber UNP", "AllReceiptCount FiscalReceiptCount" },
            ["048_receipt_Invoice_Open"] = new[] { "OperatorNumber OperatorPassword TillNumber UNP Invoice", "AllReceiptCount FiscalReceiptCount" },
            ["049_receipt_Sale"] = new[] { "TextRow1 TextRow2 TaxGroup SinglePrice Quantity", "" },
            ["049_receipt_Sale_CBySum"] = new[] { "TextRow1 TextRow2 TaxGroup SinglePrice Quantity Abs", "" },
            ["051_receipt_Subtotal"] = new[] { "ToPrint ToDisplay", "Subtotal SumTaxGroupA SumTaxGroupB SumTaxGroupC SumTaxGroupD SumTaxGroupE SumTaxGroupF SumTaxGroupG SumTaxGroupH" },
            ["053_receipt_Total_PAmountWithoutText"] = new[] { "PaidMode InputAmount", "deviceCode outputAmount" },
            ["054_receipt_Fiscal_Text"] = new[] { "InputText", "" },
            ["056_receipt_Fiscal_Close"] = new[] { "", "AllReceiptCount FiscalReceiptCount" },
            ["057_receipt_PrintClientInfo_06"] = new[] { "EIKType EIK SellerName ReceiverName ClientName TaxNo Address1", "" },
            ["060_receipt_Fiscal_Cancel"] = new[] { "", "" },
            ["061_config_Set_DateTime"] = new[] { "DateTime", "" },
            ["065_info_Get_AdditionalDailyInfo_01"] = new[] { "Option", "SumA SumB SumC SumD SumE SumF SumG SumH" },
            ["066_config_Set_InvoiceRange"] = new[] { "StartValue EndValue", "Value_Start Value_End Value_Current" },
            ["066_info_Get_InvoiceRange"] = new[] { "", "Value_Start Value_End Value_Current" },
            ["070_info_Get_CashIn_CashOut"] = new[] { "", "CashSum ServIn ServOut ErrorCode" },
            ["076_info_Get_FTransactionStatus"] = new[] { "Option", "Open Items Amount Tender" },
            ["079_report_FMByDateRange_Short"] = new[] { "FromDate ToDate", "" },
            ["092_receipt_Separating_Line"] = new[] { "LineType", "" },
            ["103_receipt_Current_Info"] = new[] { "", "CanVd TaxA TaxB TaxC TaxD TaxE TaxF TaxG TaxH Inv InvNumber" },
            ["106_receipt_Drawer_KickOut"] = new[] { "mSec", "" },
            ["119_klen_Print_Document"] = new[] { "Subcommand_01 FontSize DocumentType DocumentNumber", "fAnswer" },
            ["119_klen_Print_DocsInRange"] = new[] { "Subcommand_01 FontSize DocumentType StartNumber EndNumber", "fAnswer" },
        }.ToDictionary(c => c.Key, c => c.Value.Select(p => p.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());

        private readonly Dictionary<string, Dictionary<string, string>> _inputs = new Dictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, Dictionary<string, string>> _outputs = new Dictionary<string, Dictionary<string, string>>();
        private TTransportProtocol _transport;
        private int _comPort;
        private string _ip;
        private ushort _ipPort;

        /// <summary>How many of the next opens the device leaves unanswered, as a hung library process does.</summary>
        public static int UnansweredOpens;
        /// <summary>The device is unplugged: closing the connection throws, as the COM call does.</summary>
        public static bool Unplugged;

        public bool connected_ToDevice { get; private set; }
        public bool checkDeviceStatusOnCheckConnection => connected_ToDevice; // the simulated device always answers

        public int lastError_Code { get; private set; }
        public string lastError_Message { get; private set; } = "";
        public int LastError => lastError_Code;
        public string LastErrorText => lastError_Message;
        public int LastErrorEx => lastError_Code;
        public string LastErrorExText => lastError_Message;

        public string device_Number_Serial => FiscalDevice.Serial;
        public string device_Number_FMemory => FiscalDevice.FiscalMemory;
        public int Operator_Code { get; set; } = 1;
        public int Till_Number { get; set; } = 1;
        /// <summary>Global number of the last document of the electronic journal.</summary>
        public int GlobalCounter => FiscalDevice.LastDocument;
        public int AllReceipt_Count => FiscalDevice.LastDocument;

        public void init_OperatorValues()
        {
            Operator_Code = 1;
            Till_Number = 1;
        }

        /// <summary>No-op: the kind of receipt is chosen by the open command itself.</summary>
        public void open_InvoiceReceipt() { }

        public int set_TransportType(TTransportProtocol protocol)
        {
            if (protocol != TTransportProtocol.RS232 && protocol != TTransportProtocol.TCPIP)
                return Fail(ErrorCodes.SyntaxError, "Unknown transport type " + (int)protocol);
            _transport = protocol;
            return Ok();
        }

        public int set_RS232(int comPort, int baudRate)
        {
            if (comPort < 1 || comPort > 255) return Fail(ErrorCodes.SyntaxError, "Invalid COM port " + comPort);
            if (!BaudRates.Contains(baudRate)) return Fail(ErrorCodes.SyntaxError, "Invalid baud rate " + baudRate);
            // The baud rate is only checked against the list and never kept, and no serial port is
            // opened; the library would use the port and rate it is given here to talk to the
            // device.
            _comPort = comPort;
            return Ok();
        }

        public int set_TCPIP(string ip, ushort port)
        {
            if (!IPAddress.TryParse(ip ?? "", out _)) return Fail(ErrorCodes.SyntaxError, "Invalid IP address '" + ip + "'");
            _ip = ip;
            _ipPort = port;
            return Ok();
        }

        public int OPEN_CONNECTION()
        {
            if (_transport == TTransportProtocol.RS232 && _comPort == 0
                || _transport == TTransportProtocol.TCPIP && _ip == null
                || _transport == TTransportProtocol.None)
                return Fail(ErrorCodes.NotConnected, "Transport or address not configured");
            if (_transport == TTransportProtocol.TCPIP && _ipPort == 0)
                return Fail(ErrorCodes.NotConnected, "TCP port 0");
            if (UnansweredOpens > 0)
            {
                UnansweredOpens--;
                return Fail(ErrorCodes.NotConnected, "The device does not answer");
            }
            // No port or socket is opened here: being connected is only this flag, and every later
            // command goes to the in-process simulated device instead of a printer on a line or
            // the network.
            connected_ToDevice = true;
            return Ok();
        }

        public int CLOSE_CONNECTION()
        {
            if (Unplugged) throw new COMException("The device does not answer");
            connected_ToDevice = false;
            return Ok();
        }

        public int set_InputParam_ByName(string command, string param, string value)
        {
            var error = CheckName(command, param, 0);
            if (error != 0) return error;
            if (!_inputs.TryGetValue(command, out var values)) _inputs[command] = values = new Dictionary<string, string>();
            values[param] = value ?? "";
            return Ok();
        }

        public int execute_Command_ByName(string command)
        {
            var error = CheckName(command, null, 0);
            if (error != 0) return error;
            _outputs.Remove(command);
            _inputs.TryGetValue(command, out var values);
            return Run(() => _outputs[command] = FiscalDevice.Execute(command,
                name => values != null && values.TryGetValue(name, out var v) ? v : ""));
        }

        public int get_OutputParam_ByName(string command, string param, ref string value)
        {
            var error = CheckName(command, param, 1);
            if (error != 0) return error;
            value = _outputs.TryGetValue(command, out var values) && values.TryGetValue(param, out var v) ? v : "";
            return Ok();
        }

        public int execute_Command(int cmd, string input, ref string output)
        {
            var answer = "";
            var result = Run(() => answer = FiscalDevice.ExecuteNumbered(cmd, input ?? ""));
            output = result == 0 ? answer : "";
            return result;
        }

        /// <summary>Prints a free (non-fiscal) text line.</summary>
        public int printText(string text) => Run(() => FiscalDevice.PrintText(text));

        private int CheckName(string command, string param, int direction)
        {
            if (command == null || !Commands.TryGetValue(command, out var spec))
                return Fail(ErrorCodes.CommandNotSupported, "Unknown command '" + command + "'");
            if (param != null && !spec[direction].Contains(param))
                return Fail(ErrorCodes.SyntaxError, "Unknown parameter '" + param + "' of " + command);
            return 0;
        }

        private int Run(Action deviceCall)
        {
            if (!connected_ToDevice) return Fail(ErrorCodes.NotConnected, "Not connected to the device");
            try
            {
                deviceCall();
            }
            catch (DeviceError e)
            {
                return Fail(e.Code, e.Message);
            }
            return Ok();
        }

        private int Ok()
        {
            lastError_Code = 0;
            lastError_Message = "";
            return 0;
        }

        private int Fail(int code, string message)
        {
            lastError_Code = code;
            lastError_Message = message;
            return code;
        }
    }
}
