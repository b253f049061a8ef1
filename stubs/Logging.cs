// Stand-in for the platform's logging: writes formatted lines through System.Diagnostics.Trace,
// whose listener Web.config sets.
using System;
using System.Diagnostics;

namespace VALRELIO.Runtime.Common.Logging
{
    public enum LogLevel
    {
        Trace
    }

    public delegate void LogCallback(string format, params object[] args);

    public static class VALRELIOLogManager
    {
        public static Logger GetLogger(Type type)
        {
            return new Logger(type.FullName);
        }
    }

    public class Logger
    {
        private readonly string name;

        public Logger(string name)
        {
            this.name = name;
        }

        public void WriteTraceLog(LogLevel level, Action<LogCallback> write)
        {
            write((format, args) => WriteTraceLog(level, string.Format(format, args)));
        }

        public void WriteTraceLog(LogLevel level, string message)
        {
            Trace.WriteLine(string.Format("{0:s} {1} {2}: {3}", DateTime.Now, level, name, message));
        }
    }
}
