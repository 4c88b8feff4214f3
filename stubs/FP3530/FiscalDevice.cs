// Stand-in for the printer maker's COM library (FP3530.CFD_BGR) over a simulated fiscal device, not the real one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace FP3530
{
    /// <summary>
    /// The simulated fiscal device. State is static, so it outlives the library objects (the
    /// plug-in makes a new CFD_BGR on each start). Every answer is computed from what was sent.
    /// Amounts: info commands answer in hundredths, payment answers in plain "12.50" form.
    /// </summary>
    internal static class FiscalDevice
    {
        /// <summary>
        /// Fixed numbers in this stub; a real fiscal device reports its own serial number and
        /// fiscal memory number.
        /// </summary>
        public const string Serial = "DT000001";
        public const string FiscalMemory = "02000001";
        private const int Width = 42;
        private const string Groups = "ABCDEFGH";
        private const string CyrillicGroups = "\u0410\u0411\u0412\u0413\u0414\u0415\u0416\u0417"; // А Б В Г Д Е Ж З
        private static readonly string[] PayNames = { "CASH", "CARD", "CHEQUE", "VOUCHER", "COUPON" };
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly object Sync = new object();

        private static readonly List<Document> Journal = new List<Document>();
        private static readonly decimal[] DaySums = new decimal[8];
        private static Receipt _receipt;
        private static Document _capture; // document whose printed lines are being kept in the journal
        private static decimal _cash, _servIn, _servOut;
        private static int _lastDoc, _fiscalCount, _stornoCount, _zCount, _dayReceipts, _lastFailed;
        private static int _invStart, _invEnd, _invNext;
        private static bool _drawerOpen;
        private static TimeSpan _clockOffset;

        public static int LastDocument => _lastDoc;
        private static DateTime Now => DateTime.Now + _clockOffset;

        /// <summary>Runs a named command; <paramref name="arg"/> gives an input parameter ("" when unset).</summary>
        public static Dictionary<string, string> Execute(string command, Func<string, string> arg) => Guarded(() => Named(command, arg));

        public static string ExecuteNumbered(int cmd, string input) => Guarded(() => Numbered(cmd, input));

        public static void PrintText(string text) => Guarded(() => { Out(Cut(text)); return 0; });

        /// <summary>One command at a time; a refused command's code is kept for the 0x20 query.</summary>
        private static T Guarded<T>(Func<T> command)
        {
            lock (Sync)
            {
                try { return command(); }
                catch (DeviceError e) { _lastFailed = e.Code; throw; }
            }
        }

        private static Dictionary<string, string> Named(string command, Func<string, string> a)
        {
            var o = new Dictionary<string, string>();
            switch (command)
            {
                case "048_receipt_Fiscal_Open": Open(a, false, false); Counters(o); break;
                case "048_receipt_Invoice_Open": Open(a, true, false); Counters(o); break;
                case "046_receipt_StornoOpen_A08": Open(a, false, true); Counters(o); break;
                case "046_receipt_StornoOpen_A16": Open(a, true, true); Counters(o); break;
                case "049_receipt_Sale": Sale(a, false); break;
                case "049_receipt_Sale_CBySum": Sale(a, true); break;
                case "053_receipt_Total_PAmountWithoutText": Pay(a, o); break;
                case "056_receipt_Fiscal_Close": Close(); Counters(o); break;
                case "060_receipt_Fiscal_Cancel": Cancel(); break;
                case "054_receipt_Fiscal_Text": OpenReceipt(); Out(Cut(a("InputText"))); break;
                case "042_receipt_NonFiscal_Text": Out(Cut(a("InputText"))); break;
                case "092_receipt_Separating_Line": Out(new string("-=*"[Int(a("LineType"), "LineType", 1, 3) - 1], Width)); break;
                case "057_receipt_PrintClientInfo_06": ClientInfo(a); break;
                case "051_receipt_Subtotal":
                    var r = OpenReceipt();
                    Int(a("ToDisplay"), "ToDisplay", 0, 1); // there is no customer display to show it on
                    if (Int(a("ToPrint"), "ToPrint", 0, 1) == 1) Out(Row("SUBTOTAL", Money(r.Total)));
                    o["Subtotal"] = Hundredths(r.Total);
                    for (var g = 0; g < 8; g++) o["SumTaxGroup" + Groups[g]] = Hundredths(r.Groups[g]);
                    break;
                case "061_config_Set_DateTime":
                    if (!DateTime.TryParseExact(a("DateTime"), new[] { "dd-MM-yy HH:mm:ss", "dd-MM-yyyy HH:mm:ss", "ddMMyyHHmmss" }, Inv, DateTimeStyles.None, out var time))
                        throw Syntax("DateTime");
                    // Setting the clock here only stores an offset from the host computer's clock,
                    // so the simulated time follows any change to the host clock. A real device
                    // sets its own clock.
                    _clockOffset = time - DateTime.Now;
                    break;
                case "065_info_Get_AdditionalDailyInfo_01":
                    if (a("Option") != "0") throw Syntax("Option");
                    for (var g = 0; g < 8; g++) o["Sum" + Groups[g]] = Hundredths(DaySums[g]);
                    break;
                case "066_config_Set_InvoiceRange":
                    SetInvoiceRange(Int(a("StartValue"), "StartValue", 1), Int(a("EndValue"), "EndValue", 1));
                    InvoiceRange(o);
                    break;
                case "066_info_Get_InvoiceRange": InvoiceRange(o); break;
                case "070_info_Get_CashIn_CashOut":
                    o["CashSum"] = Hundredths(_cash);
                    o["ServIn"] = Hundredths(_servIn);
                    o["ServOut"] = Hundredths(_servOut);
                    o["ErrorCode"] = "0";
                    break;
                case "076_info_Get_FTransactionStatus":
                    if (a("Option") != "T") throw Syntax("Option");
                    o["Open"] = _receipt != null ? "1" : "0";
                    o["Items"] = (_receipt?.Items ?? 0).ToString(Inv);
                    o["Amount"] = Hundredths(_receipt?.Total ?? 0);
                    o["Tender"] = Hundredths(_receipt?.Tendered ?? 0);
                    break;
                case "079_report_FMByDateRange_Short": FiscalMemoryReport(Date(a("FromDate"), "FromDate"), Date(a("ToDate"), "ToDate")); break;
                case "103_receipt_Current_Info":
                    o["CanVd"] = _receipt != null && !_receipt.PaymentStarted ? "1" : "0";
                    for (var g = 0; g < 8; g++) o["Tax" + Groups[g]] = Hundredths(_receipt?.Groups[g] ?? 0);
                    o["Inv"] = _receipt?.Invoice == true ? "1" : "0";
                    // the open invoice's number, else the number the next invoice will get
                    o["InvNumber"] = (_receipt?.Invoice == true ? _receipt.InvoiceNumber : _invNext).ToString(Inv);
                    break;
                case "106_receipt_Drawer_KickOut": Int(a("mSec"), "mSec", 0, 10000); _drawerOpen = true; break;
                case "119_klen_Print_Document":
                case "119_klen_Print_DocsInRange":
                    if (a("Subcommand_01") != "P") throw Syntax("Subcommand_01");
                    var type = a("DocumentType");
                    if (type.Length != 1 || !"AFISXZMN".Contains(type)) throw Syntax("DocumentType");
                    var single = command == "119_klen_Print_Document";
                    var from = Int(a(single ? "DocumentNumber" : "StartNumber"), single ? "DocumentNumber" : "StartNumber", 1);
                    var to = single ? from : Int(a("EndNumber"), "EndNumber", from);
                    var docs = Journal.Where(d => d.Number >= from && d.Number <= to && (type == "A" || d.Type == type[0]));
                    o["fAnswer"] = "P," + Reprint(docs, "COPY").ToString(Inv);
                    break;
                default: throw new DeviceError(ErrorCodes.CommandNotSupported, "Command not supported: " + command);
            }
            return o;
        }

        private static string Numbered(int cmd, string input)
        {
            switch (cmd)
            {
                case 0x20: return "0," + _lastFailed.ToString(Inv); // last failed command's error, not cleared
                case 48:
                    if (input != "") throw Syntax("input");
                    return (_fiscalCount + _stornoCount).ToString(Inv);
                case 66:
                    var range = input.Split(',');
                    if (range.Length != 2) throw Syntax("input");
                    SetInvoiceRange(Int(range[0], "start", 1), Int(range[1], "end", 1));
                    return $"P,{_invStart},{_invEnd},{_invNext}";
                case 69:
                    if (input != "0" && input != "2") throw Syntax("input");
                    return DayReport(input == "0");
                case 70: return CashInOut(Dec(input, "amount"));
                case 71: Diagnostic(); return "P";
                case 74:
                    if (input == "D")
                    {
                        var open = _drawerOpen ? "1" : "0";
                        _drawerOpen = false; // the cashier closes it again
                        return open;
                    }
                    if (input != "P") throw Syntax("input");
                    return $"{(_receipt != null ? "RECEIPT OPEN" : "READY")} DOC:{_lastDoc} Z:{_zCount}";
                case 109:
                    if (input != "1") throw Syntax("input");
                    var last = Journal.LastOrDefault(d => "FIS".Contains(d.Type));
                    Reprint(last == null ? Enumerable.Empty<Document>() : new[] { last }, "DUPLICATE");
                    return "P";
                case 119: return PeriodReport(input);
                default: throw new DeviceError(ErrorCodes.CommandNotSupported, "Command not supported: " + cmd);
            }
        }

        // ---- receipts ----

        private static void Open(Func<string, string> a, bool invoice, bool storno)
        {
            if (_receipt != null) throw new DeviceError(ErrorCodes.ReceiptAlreadyOpen, "A receipt is already open");
            var op = Int(a("OperatorNumber"), "OperatorNumber", 1, 30);
            var till = Int(a("TillNumber"), "TillNumber", 1);
            if (a("OperatorPassword") == "") throw Syntax("OperatorPassword");
            var unp = a("UNP");
            if (unp != "" && !Regex.IsMatch(unp, "^" + Serial + @"-[0-9A-Za-z]{4}-\d{7}$")) throw Syntax("UNP");
            var invoiceNumber = 0;
            if (storno)
            {
                if (a("Storno_Type").Length != 1 || !"ERT".Contains(a("Storno_Type"))) throw Syntax("Storno_Type");
                Int(a("Storno_DocumentNumber"), "Storno_DocumentNumber", 1);
                foreach (var p in new[] { "Storno_UNP", "Storno_DateTime", "Storno_FMNumber" })
                    if (a(p) == "") throw Syntax(p);
                if (invoice) invoiceNumber = Int(a("InvoiceNumber"), "InvoiceNumber", 1);
            }
            else if (invoice)
            {
                if (_invEnd == 0 || _invNext > _invEnd)
                    throw new DeviceError(ErrorCodes.InvoiceRangeExhausted, "Invoice range exhausted or not set");
                invoiceNumber = _invNext++;
            }

            if (storno) _stornoCount++; else _fiscalCount++;
            var number = _fiscalCount + _stornoCount;
            if (unp == "") unp = $"{Serial}-{op:0000}-{number:0000000}";
            _drawerOpen = false;
            var doc = NewDocument(storno ? 'S' : invoice ? 'I' : 'F');
            _receipt = new Receipt { Doc = doc, Storno = storno, Invoice = invoice, InvoiceNumber = invoiceNumber };
            Header(storno ? (invoice ? "STORNO INVOICE" : "STORNO RECEIPT") : invoice ? "INVOICE" : "FISCAL RECEIPT");
            if (invoice) Out(Row("INVOICE No", invoiceNumber.ToString("0000000000", Inv)));
            Out(Row($"OP {op} TILL {till}", "No " + number.ToString("0000000", Inv)));
            Out("UNP " + unp);
            if (storno)
            {
                Out(Row("STORNO " + a("Storno_Type"), "OF DOC " + a("Storno_DocumentNumber")));
                Out(Cut("OF UNP " + a("Storno_UNP")));
                Out(Cut($"FM {a("Storno_FMNumber")} {a("Storno_DateTime")}"));
                if (a("Storno_Reason") != "") Out(Cut(a("Storno_Reason")));
            }
        }

        private static void Sale(Func<string, string> a, bool bySum)
        {
            var r = OpenReceipt();
            if (r.PaymentStarted) throw new DeviceError(ErrorCodes.SaleAfterPayment, "Sale after payment");
            var g = Group(a("TaxGroup"));
            var price = Dec(a("SinglePrice"), "SinglePrice");
            var quantity = Dec(a("Quantity"), "Quantity");
            if (price < 0) throw Syntax("SinglePrice");
            if (quantity <= 0) throw Syntax("Quantity");
            var sum = Round(price * quantity);
            var correction = bySum ? Dec(a("Abs"), "Abs") : 0m;
            if (sum + correction < 0) throw Syntax("Abs");

            Out(Cut(a("TextRow1")));
            if (a("TextRow2") != "") Out(Cut(a("TextRow2")));
            Out(Row($"  {quantity.ToString("0.000", Inv)} x {Money(price)}", $"{Money(sum)} {Groups[g]}"));
            if (correction != 0)
                Out(Row(correction < 0 ? "  DISCOUNT" : "  SURCHARGE", $"{(correction > 0 ? "+" : "")}{Money(correction)} {Groups[g]}"));
            r.Groups[g] += sum + correction;
            r.Items++;
        }

        private static void Pay(Func<string, string> a, Dictionary<string, string> o)
        {
            var r = OpenReceipt();
            var m = a("PaidMode");
            if (m.Length != 1 || m[0] < '0' || m[0] > '9') throw Syntax("PaidMode");
            var mode = m[0] - '0';
            var due = r.Total - r.Tendered;
            var amount = a("InputAmount") == "" ? Math.Max(due, 0) : Dec(a("InputAmount"), "InputAmount");
            if (amount < 0) throw Syntax("InputAmount");
            if (r.PaymentStarted && due <= 0 && amount > 0) throw Syntax("InputAmount (receipt already paid)");
            if (r.Storno && mode == 0 && r.Paid[0] + Math.Min(amount, due) > _cash)
                throw new DeviceError(ErrorCodes.NotEnoughCash, "Not enough cash in the drawer");

            if (!r.PaymentStarted) Out(Row("TOTAL", Money(r.Total)));
            var first = !r.PaymentStarted;
            r.PaymentStarted = true;
            r.Paid[mode] += amount;
            if (amount > 0 || first) Out(Row(mode < PayNames.Length ? PayNames[mode] : "PAYMENT " + mode, Money(amount)));
            var rest = r.Total - r.Tendered;
            o["deviceCode"] = rest > 0 ? "D" : "F";
            o["outputAmount"] = Money(Math.Abs(rest));
            if (rest < 0 && amount > 0) Out(Row("CHANGE", Money(-rest)));
        }

        private static void Close()
        {
            var r = OpenReceipt();
            if (!r.PaymentStarted || r.Tendered < r.Total)
                throw new DeviceError(ErrorCodes.PaymentNotComplete, "Receipt not fully paid");
            var sign = r.Storno ? -1 : 1;
            for (var g = 0; g < 8; g++) DaySums[g] += sign * r.Groups[g];
            var change = r.Tendered - r.Total; // always given back in cash
            _cash += sign * (r.Paid[0] - change);
            _dayReceipts++;
            r.Doc.Total = sign * r.Total;
            Out(Row("ITEMS", r.Items.ToString(Inv)));
            Out(Center((r.Storno ? "STORNO" : r.Invoice ? "INVOICE" : "FISCAL RECEIPT") + " CLOSED"));
            EndDocument();
        }

        private static void Cancel()
        {
            if (_receipt == null) return;
            Out(Center("*** RECEIPT CANCELLED ***"));
            _receipt.Doc.Type = 'N';
            EndDocument();
        }

        private static void ClientInfo(Func<string, string> a)
        {
            var r = OpenReceipt();
            if (!r.Invoice) throw new DeviceError(ErrorCodes.ReceiptNotOpen, "No invoice receipt open");
            if (a("EIK") == "") throw Syntax("EIK");
            Out(new string('-', Width));
            foreach (var (label, p) in new[] { ("EIK", "EIK"), ("TAX No", "TaxNo"), ("BUYER", "ClientName"), ("ADDRESS", "Address1"), ("RECEIVER", "ReceiverName"), ("SELLER", "SellerName") })
                if (a(p) != "") Out(Cut(label + ": " + a(p)));
        }

        private static Receipt OpenReceipt() =>
            _receipt ?? throw new DeviceError(ErrorCodes.ReceiptNotOpen, "No receipt open");

        private static void NoReceipt()
        {
            if (_receipt != null) throw new DeviceError(ErrorCodes.ReceiptAlreadyOpen, "A receipt is open");
        }

        private static void Counters(Dictionary<string, string> o)
        {
            o["AllReceiptCount"] = _lastDoc.ToString(Inv);
            // the receipt's document number in the journal: storno and copies refer to it
            o["FiscalReceiptCount"] = (_receipt?.Doc.Number ?? _lastDoc).ToString(Inv);
            o["StornoReceiptCount"] = _stornoCount.ToString(Inv);
        }

        // ---- invoice range, cash, reports ----

        private static void SetInvoiceRange(int start, int end)
        {
            NoReceipt();
            if (end < start) throw Syntax("EndValue");
            _invStart = start;
            _invEnd = end;
            _invNext = start;
        }

        private static void InvoiceRange(Dictionary<string, string> o)
        {
            o["Value_Start"] = _invStart.ToString(Inv);
            o["Value_End"] = _invEnd.ToString(Inv);
            o["Value_Current"] = _invNext.ToString(Inv);
        }

        private static string CashInOut(decimal amount)
        {
            NoReceipt();
            if (-amount > _cash) throw new DeviceError(ErrorCodes.NotEnoughCash, "Not enough cash in the drawer");
            if (amount != 0)
            {
                var doc = NewDocument('M');
                Header(amount > 0 ? "SERVICE IN" : "SERVICE OUT");
                Out(Row(amount > 0 ? "CASH IN" : "CASH OUT", Money(Math.Abs(amount))));
                _cash += amount;
                if (amount > 0) _servIn += amount; else _servOut -= amount;
                Out(Row("CASH IN DRAWER", Money(_cash)));
                doc.Total = amount;
                EndDocument();
            }
            return $"P,{Hundredths(_cash)},{Hundredths(_servIn)},{Hundredths(_servOut)}";
        }

        private static string DayReport(bool z)
        {
            NoReceipt();
            var doc = NewDocument(z ? 'Z' : 'X');
            if (z) _zCount++;
            Header(z ? "Z REPORT No " + _zCount.ToString("0000", Inv) : "X REPORT");
            for (var g = 0; g < 8; g++) Out(Row("TAX GROUP " + Groups[g], Money(DaySums[g])));
            doc.Total = DaySums.Sum();
            Out(Row("TOTAL", Money(doc.Total)));
            Out(Row("SERVICE IN", Money(_servIn)));
            Out(Row("SERVICE OUT", Money(_servOut)));
            Out(Row("CASH IN DRAWER", Money(_cash)));
            Out(Row("RECEIPTS", _dayReceipts.ToString(Inv)));
            if (z)
            {
                Array.Clear(DaySums, 0, 8);
                _servIn = _servOut = 0;
                _dayReceipts = 0;
            }
            EndDocument();
            return $"P,{doc.Number},{Hundredths(doc.Total)}";
        }

        private static void Diagnostic()
        {
            NoReceipt();
            Header("DIAGNOSTIC INFO");
            // A fixed firmware string in this stub; a real printer prints the version of the
            // firmware it actually runs.
            Out(Row("FIRMWARE", "SIMULATED 1.0"));
            Out(Row("LAST DOCUMENT", _lastDoc.ToString(Inv)));
            Out(Row("Z REPORTS", _zCount.ToString(Inv)));
            Out(Row("INVOICE RANGE", $"{_invStart}-{_invEnd} next {_invNext}"));
        }

        private static void FiscalMemoryReport(DateTime from, DateTime to)
        {
            NoReceipt();
            if (to < from) throw Syntax("ToDate");
            Header("FM REPORT SHORT");
            Out(Row("FROM " + from.ToString("dd-MM-yy", Inv), "TO " + to.ToString("dd-MM-yy", Inv)));
            var zs = Journal.Where(d => d.Type == 'Z' && d.Time.Date >= from && d.Time.Date <= to).ToList();
            foreach (var z in zs) Out(Row($"Z DOC {z.Number} {z.Time.ToString("dd-MM-yy", Inv)}", Money(z.Total)));
            Out(Row("TOTAL", Money(zs.Sum(z => z.Total))));
        }

        /// <summary>"P,type,from,to": type Z/X reports, P invoices, F fiscal receipts; from/to are both dates ddMMyy or both document numbers.</summary>
        private static string PeriodReport(string input)
        {
            var p = input.Split(',');
            if (p.Length != 4 || p[0] != "P") throw Syntax("input");
            var types = p[1] == "Z" ? "Z" : p[1] == "X" ? "X" : p[1] == "P" ? "I" : p[1] == "F" ? "FIS" : throw Syntax("report type");
            Func<Document, bool> inRange;
            if (IsDate(p[2]) && IsDate(p[3]))
            {
                DateTime from = Date(p[2], "from"), to = Date(p[3], "to");
                inRange = d => d.Time.Date >= from && d.Time.Date <= to;
            }
            else
            {
                int from = Int(p[2], "from", 1), to = Int(p[3], "to", from);
                inRange = d => d.Number >= from && d.Number <= to;
            }
            return "P," + Reprint(Journal.Where(d => types.Contains(d.Type) && inRange(d)), "JOURNAL").ToString(Inv);
        }

        private static int Reprint(IEnumerable<Document> docs, string title)
        {
            NoReceipt();
            var list = docs.ToList();
            if (list.Count == 0) throw new DeviceError(ErrorCodes.DocumentNotFound, "Document not found");
            foreach (var d in list)
            {
                Out(Center($"*** {title} DOC {d.Number} ***"));
                foreach (var line in d.Lines) Out(line);
                Out(Center($"*** END {title} ***"));
            }
            return list.Count;
        }

        // ---- paper and journal ----

        private static Document NewDocument(char type)
        {
            var doc = new Document { Number = ++_lastDoc, Type = type, Time = Now };
            Journal.Add(doc);
            _capture = doc;
            return doc;
        }

        private static void EndDocument()
        {
            _receipt = null;
            _capture = null;
        }

        private static void Header(string title)
        {
            Out(Center("SIMULATED FP-3530"));
            Out(Row("SN " + Serial, "FM " + FiscalMemory));
            Out(Row(Now.ToString("dd-MM-yyyy HH:mm:ss", Inv), _capture != null ? "DOC " + _capture.Number.ToString("0000000", Inv) : ""));
            Out(Center(title));
        }

        private static void Out(string line)
        {
            _capture?.Lines.Add(line);
            Paper.Print(line);
        }

        private static string Cut(string s) => s == null ? "" : s.Length > Width ? s.Substring(0, Width) : s;

        private static string Center(string s) => Cut(s).PadLeft((Width + Cut(s).Length) / 2);

        private static string Row(string left, string right)
        {
            if (left.Length > Width - right.Length - 1) left = left.Substring(0, Math.Max(0, Width - right.Length - 1));
            return left + new string(' ', Math.Max(1, Width - left.Length - right.Length)) + right;
        }

        // ---- values ----

        private static DeviceError Syntax(string what) => new DeviceError(ErrorCodes.SyntaxError, "Bad or missing value: " + what);

        private static int Int(string s, string name, int min = 0, int max = int.MaxValue) =>
            int.TryParse(s, NumberStyles.Integer, Inv, out var v) && v >= min && v <= max ? v : throw Syntax(name);

        private static decimal Dec(string s, string name) =>
            decimal.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, Inv, out var v) ? v : throw Syntax(name);

        private static bool IsDate(string s) => s.Length == 6 && DateTime.TryParseExact(s, "ddMMyy", Inv, DateTimeStyles.None, out _);

        private static DateTime Date(string s, string name) =>
            DateTime.TryParseExact(s, "ddMMyy", Inv, DateTimeStyles.None, out var d) ? d : throw Syntax(name);

        private static int Group(string s)
        {
            var i = s.Length == 1 ? Groups.IndexOf(s[0]) : -1;
            if (i < 0 && s.Length == 1) i = CyrillicGroups.IndexOf(s[0]);
            return i >= 0 ? i : throw new DeviceError(ErrorCodes.InvalidTaxGroup, "Invalid tax group '" + s + "'");
        }

        private static decimal Round(decimal d) => decimal.Round(d, 2, MidpointRounding.AwayFromZero);
        private static string Money(decimal d) => Round(d).ToString("0.00", Inv);
        private static string Hundredths(decimal d) => ((long)decimal.Round(d * 100, 0, MidpointRounding.AwayFromZero)).ToString(Inv);
    }

    /// <summary>An open receipt: fiscal, invoice or storno.</summary>
    internal sealed class Receipt
    {
        public Document Doc;
        public bool Storno, Invoice, PaymentStarted;
        public int InvoiceNumber, Items;
        public readonly decimal[] Groups = new decimal[8];
        public readonly decimal[] Paid = new decimal[10];
        public decimal Total => Groups.Sum();
        public decimal Tendered => Paid.Sum();
    }

    /// <summary>A document of the electronic journal with its printed lines.</summary>
    internal sealed class Document
    {
        public int Number;
        public char Type; // F fiscal, I invoice, S storno, N cancelled receipt, X, Z, M cash in/out
        public DateTime Time;
        public decimal Total;
        public readonly List<string> Lines = new List<string>();
    }
}
