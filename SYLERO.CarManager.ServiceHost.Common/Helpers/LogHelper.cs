using System;
using System.IO;

namespace SYLERO.CarManager.ServiceHost.Common.Helpers
{
    public enum LogLevelEnum
    {
        Info,
        Warn,
        Error,
        Fatal
    }

    /// <summary>
    /// Appends level, time, message and exception to a daily file in the Log folder beside the exe.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object locker = new object();

        public static void WriteLog(LogLevelEnum level, string message, Exception ex = null, object extra = null)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                Directory.CreateDirectory(dir);
                string line = string.Format("{0} {1:yyyy-MM-dd HH:mm:ss.fff} {2}{3}{4}", level, DateTime.Now, message,
                    ex == null ? "" : Environment.NewLine + ex, Environment.NewLine);
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), line);
                }
            }
            catch (Exception)
            {
                // Logging never stops the caller.
            }
        }
    }
}
