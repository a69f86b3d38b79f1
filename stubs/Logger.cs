// Stand-in for NorthernApex.Logger: one line a message on standard error.
using System;

namespace NorthernApex.Logger
{
    public enum LogLevel
    {
        Err,
        Warn
    }

    public static class AppLogger
    {
        public static void LogMsg(LogLevel level, string format, params object[] args)
        {
            Console.Error.WriteLine($"{DateTime.Now:s} {level}: {string.Format(format, args)}");
        }
    }
}
