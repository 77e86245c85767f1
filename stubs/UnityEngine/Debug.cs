// Stand-in for UnityEngine: Debug and its logger, printing to standard error.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert, numbered 1, between Error and Warning; this stub has no
    /// such value.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        public void Log(LogType logType, object message)
        {
            if (!logEnabled || (logType != LogType.Exception && logType > filterLogType)) return;
            string text = message == null ? "Null" : message.ToString();
            string prefix = logType == LogType.Log ? "" : logType == LogType.Warning ? "Warning: " : logType + ": ";
            Console.Error.WriteLine(prefix + text);
        }
    }

    public static class Debug
    {
        static ILogger logger;
        public static ILogger unityLogger => logger ?? (logger = new Logger());

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogException(Exception exception) => unityLogger.Log(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    }
}
