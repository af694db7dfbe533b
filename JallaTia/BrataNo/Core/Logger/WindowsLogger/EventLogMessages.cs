/*
 * Builds diagnostic strings about an exception from fixed composite-format templates, filling in
 * its message, source and stack trace. The serial-numbered variants also take a caller-supplied
 * file name and line number. The trace variant stamps the current local time as well.
 */
using BrataNo.Core.CommonTypes.Logger;
using System;


namespace BrataNo.Core.Logger.WindowsLogger
{
    public static class EventLogMessages
    {
        private static string DateTimeFormat
        {
            // Gives the month as an abbreviated name, a 24-hour clock and milliseconds as three
            // digits.
            get { return "yyyy-MMM-dd HH:mm:ss.fff"; }
        }

        private static string TraceException
        {
            get { return "{0} {1} Exception. Message: '{2}' Source: '{3}' {4}({5}) Stack trace: {6}";  }
        }

        private static string LogException
        {
            get { return "{0} Exception. Message: '{1}' Source: '{2}' {3}({4}) Stack trace: {5}"; }
        }

        private static string ExceptionText
        {
            get { return "Exception. Message: '{0}' Source: '{1}' Stack trace: {2}"; }
        }

        public static string GetLoggerExceptionMessage(int logSerial, Exception e, string fileName, string lineNumber)
        {
            // The serial is zero-padded to eight digits, so 42 becomes "00000042". Placeholders
            // {3}({4}) render as file(line) ahead of the stack trace.
            return string.Format(LogException,
                logSerial.ToString("D8"),
                e.Message,
                e.Source,
                fileName,
                lineNumber,
                e.StackTrace);
        }

        public static string GetTraceExceptionMessage(int traceSerial, Exception ex, string fileName, string lineNumber)
        {
            // Same layout as the logger message, with local time inserted as the second field. The
            // caller's serial is only read here, not advanced.
            return string.Format(TraceException,
                traceSerial.ToString("D8"),
                DateTime.Now.ToString(DateTimeFormat),
                ex.Message,
                ex.Source,
                fileName,
                lineNumber,
                ex.StackTrace);
        }

        public static string GetExceptionText(Exception e)
        {
            // Has no serial, time or location, just the three exception fields.
            return string.Format(ExceptionText,
                e.Message,
                e.Source,
                e.StackTrace);
        }

    }
}
