using System;
using System.IO;

namespace SMSPanel.Common
{
    /// <summary>
    /// Appends timestamped entries to QuickLog.txt beside the program.
    /// </summary>
    public static class QuickLog
    {
        private static readonly object FileLock = new object();

        public static void Log(string title, string message)
        {
            lock (FileLock)
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuickLog.txt"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {title}\n{message}\n\n");
        }

        /// <summary>
        /// Type, message and stack trace of ex and of each of its inner exceptions, outermost first.
        /// </summary>
        public static string GetExceptionErrorMessage(Exception ex)
        {
            var text = "";
            for (; ex != null; ex = ex.InnerException)
                text += $"{ex.GetType().FullName}: {ex.Message}\n{ex.StackTrace}\n";
            return text;
        }
    }
}
