/*
 * The program's log file beside the program.
 */
using System;
using System.IO;

namespace IntelligentPlanning
{
    public static class LogFunction
    {
        private static readonly object _lock = new object();

        public static void WriteLog(string pText)
        {
            // The lock stops threads in this process from appending at the same time, so their
            // lines cannot interleave.
            lock (_lock)
            {
                // Each line starts with the local time, then the text.
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {pText}{Environment.NewLine}");
            }
        }
    }
}
