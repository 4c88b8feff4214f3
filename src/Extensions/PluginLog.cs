/*
 * Formats log lines that carry the caller's file name, line number and member name, which the
 * compiler fills in through the Caller* attributes, and sends them to the Info, Warn or Error
 * method of the given ILog. Optional data objects are appended as indented JSON, with enums
 * written as names. The start and finish helpers tag the message with a Start or Finish marker and
 * the data's runtime type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions
{
    internal static class PluginLog
    {
        /// <summary>
        /// Reference loops are ignored, so object graphs with back references serialize instead of
        /// throwing.
        /// </summary>
        private static readonly JsonSerializerSettings _jsonSerializerSettings =
          new JsonSerializerSettings
          {
              ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
              Formatting = Formatting.Indented,
              Converters = new List<JsonConverter>() { new StringEnumConverter() }
          };

        private const string StartFunction = "Start";
        private const string FinishFunction = "Finish";

        public static void StartMethod(this ILog log, string text = "", object data = null,
            [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), Message(StartFunction, text, data), log.Info);
        }

        public static void FinishMethod(this ILog log, string text = "", object data = null,
           [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), Message(FinishFunction, text, data), log.Info);
        }

        public static void DebugInfo(this ILog log, string text = "", object data = null,
            [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            // With null data the message ends in a bare colon, since Serialize returns an empty
            // string.
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ":" + Serialize(data), log.Info);
        }

        public static void DebugWarn(this ILog log, string text = "", object data = null,
            [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ":" + Serialize(data), log.Warn);
        }

        public static void DebugError(this ILog log, string text, Exception ex,
            [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            // The inner exception message line is empty when there is no inner exception.
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ": " +
                $"ERROR: {ex.Message}" + Environment.NewLine + $"{ex.InnerException?.Message}" + Environment.NewLine +
                $" StackTrace: {ex?.StackTrace}", log.Error);
        }

        public static void DebugError(this ILog log, string errorText = "", object data = null,
            [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            // The error text appears twice: once before and once after the ERROR marker.
            LogMessage(BaseMessage(functionName, lineNumber, filename), errorText + ": ERROR: " + errorText + ":" + Serialize(data), log.Error);
        }

        public static void DebugError(this ILog log, Exception ex,
            [CallerMemberName] string functionName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            // A call that passes only an exception binds to this overload, since the other two
            // overloads take a string first.
            LogMessage(BaseMessage(functionName, lineNumber, filename), $"ERROR: {ex.Message}" + Environment.NewLine +
                $"{ex.InnerException?.Message}" + Environment.NewLine +
               $" StackTrace: {ex?.StackTrace}", log.Error);
        }

        static string Serialize(object data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            // The leading newline puts the JSON block on its own lines below the message prefix.
            return "\n" + JsonConvert.SerializeObject(data, _jsonSerializerSettings);
        }

        static void LogMessage(string baseMessage, string content, Action<string> logMethod)
        {
            // A null log method makes the call a no-op.
            logMethod?.Invoke(baseMessage + " :: " + content);
        }

        static string BaseMessage(string functionName, long lineNumber, string filename)
        {
            // GetFileName drops the directory part of the compile-time path and keeps only the
            // file name.
            return $"(File: {Path.GetFileName(filename)}, line {lineNumber}), Function:: {functionName}";
        }

        static string Message(string function, string text, object data)
        {
            var dataText = string.Empty;
            if (data != null)
            {
                // The type name is followed by the JSON; for example, data 5 gives "System.Int32
                // is:", then a newline and 5.
                dataText = $"{data.GetType()} is:{Serialize(data)}";
            }
            return function + ":: " + text + ": " + dataText;
        }
    }
}
