using System;
using System.Diagnostics;
using System.IO;

namespace EVRALIX.Utility
{
    /// <summary>
    /// Records exceptions that the program catches and carries on from: each report goes to the
    /// trace output and is appended, with the time and what was being done, to error.log in the
    /// user's local application data folder.
    /// </summary>
    public static class ErrorLog
    {
        private static readonly object _sync = new object();

        /// <summary>
        /// Full path of the log file.
        /// </summary>
        public static string LogFile { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "EVRALIX", "error.log");

        /// <param name="ex">The exception caught.</param>
        /// <param name="context">What was being done, or null.</param>
        public static void Report(Exception ex, string context = null)
        {
            if (ex == null)
                return;
            string entry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {(string.IsNullOrEmpty(context) ? string.Empty : context + ": ")}{ex}";
            Trace.TraceError(entry);
            try
            {
                lock (_sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, entry + Environment.NewLine);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
