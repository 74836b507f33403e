// Stand-in for Unity's Debug and logger: messages go through Debug.unityLogger's log handler, which
// writes to the console unless a script swaps it.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Sends each Debug call through one Logger, which drops a message when logging is off or its
    /// type is above filterLogType (exceptions pass whenever logging is on) and hands the rest to a
    /// console handler: plain logs go to standard output, and other types go to standard error
    /// prefixed with their type.
    /// </summary>
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }

        bool logEnabled { get; set; }

        void Log(LogType logType, object message);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
        }

        public ILogHandler logHandler { get; set; }

        public bool logEnabled { get; set; } = true;

        public LogType filterLogType { get; set; } = LogType.Log;

        private bool Allowed(LogType type) => logEnabled && (type == LogType.Exception || (int)type <= (int)filterLogType);

        public void Log(LogType logType, object message)
        {
            if (Allowed(logType))
                logHandler?.LogFormat(logType, null, "{0}", message == null ? "Null" : message.ToString());
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (Allowed(logType))
                logHandler?.LogFormat(logType, context, format, args);
        }

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
                logHandler?.LogException(exception, context);
        }
    }

    /// <summary>The engine's own handler: one line per message on the console (errors on stderr).</summary>
    internal sealed class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            lock (this)
            {
                if (logType == LogType.Log)
                    Console.Out.WriteLine(text);
                else
                    Console.Error.WriteLine(logType + ": " + text);
            }
        }

        public void LogException(Exception exception, Object context)
        {
            lock (this)
                Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger(new ConsoleLogHandler());

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);

        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);

        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);

        public static void LogException(Exception exception) => unityLogger.LogException(exception, null);

        public static void LogAssertion(object message) => unityLogger.Log(LogType.Assert, message);

        public static void Assert(bool condition)
        {
            if (!condition)
                unityLogger.Log(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
                unityLogger.Log(LogType.Assert, message);
        }

        /// <summary>
        /// The context is dropped in this stub, whereas Unity passes it along with the assertion
        /// message.
        /// </summary>
        public static void Assert(bool condition, Object context) => Assert(condition);
    }
}
