/*
 * Writes INFO and ERROR lines into one log file per calendar day, named by the date. It creates
 * the Log folder on each write if the folder is missing.
 */
using System;
using System.IO;

namespace CnasSynchronousCommon
{
    /// <summary>Appends timestamped lines to Log\yyyyMMdd.log under the program's folder; never throws.</summary>
    public static class AppLog
    {
        /// <summary>
        /// Serializes writers within this process, so concurrent calls don't interleave lines or
        /// collide on the same file.
        /// </summary>
        private static readonly object locker = new object();

        public static void Info(string strMsg)
        {
            Write("INFO", strMsg);
        }

        public static void Error(string strMsg)
        {
            Write("ERROR", strMsg);
        }

        private static void Write(string strLevel, string strMsg)
        {
            // Every failure, such as a read-only folder, is swallowed, so logging never breaks the
            // caller, but the line is lost without notice.
            try
            {
                lock (locker)
                {
                    string strDir = Path.Combine(FileHelper.getBasePath(), "Log");
                    Directory.CreateDirectory(strDir);
                    File.AppendAllText(Path.Combine(strDir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strLevel + " " + strMsg + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
