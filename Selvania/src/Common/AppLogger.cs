/*
 * Appends timestamped lines to a file per day in a Log folder under the application base
 * directory. Both public methods go through Write, which swallows every exception so logging never
 * fails the caller.
 */
using System;
using System.IO;

namespace Selvania.Common
{
    /// <summary>
    /// 日志：按天写入程序目录下的 Log 文件夹
    /// </summary>
    public static class AppLogger
    {
        private static readonly object locker = new object();

        public static void Info(string message)
        {
            Write("INFO", message, null);
        }

        public static void Error(string message, Exception ex = null)
        {
            Write("ERROR", message, ex);
        }

        private static void Write(string level, string message, Exception ex)
        {
            try
            {
                var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                // Each entry is the time, level and message on one line, followed by the
                // exception's full ToString text when one is given.
                var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}{4}", DateTime.Now, level, message, Environment.NewLine, ex == null ? string.Empty : ex + Environment.NewLine);
                // The lock serializes folder creation and appends from different threads within
                // this process.
                lock (locker)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"), line);
                }
            }
            catch { }
        }
    }
}
