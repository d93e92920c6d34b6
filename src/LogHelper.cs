/*
 * Writes the library's log: each call appends one line with the time, the level and the message
 * to a file named after the day in the log folder under the application base directory.
 */
using System;
using System.IO;

namespace BRINEZA.Log
{
    /// <summary>
    /// 日志工具类
    /// </summary>
    public static class LogHelper
    {
        private static readonly object Log_Lock = new object();

        private static readonly string LogFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");

        /// <summary>
        /// 错误日志
        /// </summary>
        public static void Error(string message) => Write("ERROR", message);

        /// <summary>
        /// 信息日志
        /// </summary>
        public static void Info(string message) => Write("INFO", message);

        private static void Write(string level, string message)
        {
            lock (Log_Lock)
            {
                Directory.CreateDirectory(LogFolder);
                File.AppendAllText(Path.Combine(LogFolder, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
            }
        }
    }
}
