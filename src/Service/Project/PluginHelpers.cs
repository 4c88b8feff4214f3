/*
 * Shared helpers: debug logging to a given log, the method name behind a lambda's name, and the
 * baud rate choices offered in settings, with 115200 as the default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brarovo.Front.Api.Data.Device.Settings;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
    internal static class PluginHelpers
    {
        private const int DEFAULT_BAUDRATE = 115200;

        private static readonly int[] Baudrates = { 9600, 19200, 38400, 57600, 115200 };

        public static void Debug(ILog log, string text)
        {
            log.Debug(text);
        }

        /// <summary>
        /// Имя метода, в котором объявлено лямбда-выражение ("&lt;DoXReport&gt;b__0" - DoXReport)
        /// </summary>
        public static string GetMethodName(string name)
        {
            // Takes the text inside the first angle brackets, using the shortest match; a name
            // without them comes back unchanged, and null stays null, since the empty fallback
            // only feeds the regex.
            var match = Regex.Match(name ?? string.Empty, "<(.+?)>");
            return match.Success ? match.Groups[1].Value : name;
        }

        public static List<DeviceCustomEnumSettingValue> GetBaudrates()
        {
            return Baudrates
                .Select(rate => new DeviceCustomEnumSettingValue { Name = rate.ToString(), Label = rate.ToString(), IsDefault = rate == DEFAULT_BAUDRATE })
                .ToList();
        }
    }
}
