/*
 * Writes each line through one private lock. The lock covers both the path and the append, so
 * lines from different threads never interleave and a path change never lands in the middle of a
 * write.
 */
using System;
using System.IO;

namespace LorneLio.Base
{
    /// <summary>
    /// Appends time-stamped lines to one log file; safe to call from any thread.
    /// </summary>
    public class Logger
    {
        private readonly object oLock = new object();
        private string strLogPath;

        public Logger(string logPath)
        {
            strLogPath = logPath;
        }

        public void SetLogPath(string logPath)
        {
            lock (oLock)
            {
                strLogPath = logPath;
            }
        }

        public void WriteLogVerbose(string format, params object[] args)
        {
            // With no arguments the format is written verbatim, so braces in a plain message never
            // reach string.Format.
            Write(args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public void LogException(string where, Exception ex)
        {
            Write(where + ": " + ex);
        }

        private void Write(string message)
        {
            lock (oLock)
            {
                // The folder is created on every write, so a deleted log folder comes back on the
                // next line.
                Directory.CreateDirectory(Path.GetDirectoryName(strLogPath));
                File.AppendAllText(strLogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
    }
}
