using System;
using System.IO;
using Configuration;

namespace MyLog
{
    /// <summary>
    /// Appends time-stamped lines to the log file in the application folder.
    /// </summary>
    public static class Logging
    {
        private static readonly object logLock = new object();

        public static void Log(string message)
        {
            try
            {
                lock (logLock)
                {
                    File.AppendAllText(Config.PathToLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not break the caller.
            }
        }

        public static void Log(Exception e)
        {
            Log(e.ToString());
        }
    }
}
