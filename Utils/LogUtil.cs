/*
 * Appends timestamped, level-tagged lines to one log file. Log and Info both go through Write,
 * which lets one writer at a time in on a shared lock and swallows every I/O failure, so a logging
 * call never throws into its caller.
 */
using System;
using System.IO;

namespace Utils
{
    /// <summary>
    /// 日志：追加写入程序目录下的 Logs/log.txt，任何线程都可调用，从不抛出异常。
    /// </summary>
    public static class LogUtil
    {
        private static readonly object _lock = new object();

        public static void Log(Exception ex, string message = "")
        {
            // A null exception still writes the message, followed by an empty line.
            Write("ERROR", message + Environment.NewLine + (ex == null ? string.Empty : ex.ToString()));
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                    // Called on every write, so a Logs folder deleted while the program runs is
                    // created again.
                    Directory.CreateDirectory(dir);
                    string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine);
                    File.AppendAllText(Path.Combine(dir, "log.txt"), line);
                }
            }
            catch
            {
                // 日志失败不能影响调用方。
            }
        }
    }
}
