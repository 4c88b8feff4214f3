// Stand-in for the printer maker's COM library (FP3530.CFD_BGR) over a simulated fiscal device, not the real one.
using System;
using System.IO;
using System.Text;

namespace FP3530
{
    /// <summary>
    /// The simulated paper: every printed line is appended to FP3530-paper.txt in
    /// BRAROVO_DATA_DIR (or the "data" folder beside the application) and echoed to the console.
    /// </summary>
    internal static class Paper
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        public static string FilePath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("BRAROVO_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
                return Path.Combine(dir, "FP3530-paper.txt");
            }
        }

        public static void Print(string line)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, line + Environment.NewLine, Utf8);
            Console.Out.WriteLine("PAPER| " + line);
        }
    }

    internal static class ErrorCodes
    {
        public const int CommandNotSupported = -100001;
        public const int SyntaxError = -100002;
        public const int ReceiptNotOpen = -100003;
        public const int ReceiptAlreadyOpen = -100004;
        public const int NotConnected = -100005;
        public const int InvalidTaxGroup = -100006;
        public const int PaymentNotComplete = -100007;
        public const int InvoiceRangeExhausted = -100008;
        public const int NotEnoughCash = -100009;
        public const int DocumentNotFound = -100010;
        public const int SaleAfterPayment = -100011;
    }

    /// <summary>A command the device refuses.</summary>
    internal sealed class DeviceError : Exception
    {
        public readonly int Code;

        public DeviceError(int code, string message) : base(message)
        {
            Code = code;
        }
    }
}
