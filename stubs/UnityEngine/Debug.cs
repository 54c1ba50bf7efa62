// Stand-in for Unity's Debug and logging (the engine is not rebuilt): messages go to standard error, prefixed, and to the host's Log event.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
    }

    public sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public bool IsLogTypeAllowed(LogType t) => logEnabled && (t == LogType.Exception || t <= filterLogType);
    }

    public static class Debug
    {
        static readonly Logger s_Logger = new Logger();
        public static ILogger unityLogger => s_Logger;
        public static ILogger logger => s_Logger;
        /// <summary>
        /// Always true in this stub, unlike Unity, where a release player build gives false.
        /// </summary>
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is dropped here and in every other context overload, while Unity uses
        /// it to select that object when the console message is clicked in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, message);
        public static void LogAssertionFormat(string format, params object[] args) => Write(LogType.Assert, string.Format(format, args));

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }

        /// <summary>
        /// DrawLine and DrawRay draw nothing in this stub, whereas Unity draws the line in the
        /// editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        /// <summary>
        /// Break does nothing here, while Unity pauses the editor, and ClearDeveloperConsole
        /// likewise clears nothing.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }

        static readonly object s_Lock = new object();
        [ThreadStatic] static bool t_InHandler;

        internal static void Write(LogType type, object message)
        {
            if (!s_Logger.IsLogTypeAllowed(type)) return;
            string text = message is Exception ex ? ex.GetType().FullName + ": " + ex.Message : message?.ToString() ?? "Null";
            string stack = message is Exception e2 ? e2.StackTrace ?? "" : "";
            string prefix = type switch
            {
                LogType.Log => "[Log] ",
                LogType.Warning => "[Warning] ",
                LogType.Error => "[Error] ",
                LogType.Assert => "[Assert] ",
                _ => "[Exception] ",
            };
            string line = prefix + text;
            lock (s_Lock)
            {
                Console.Error.WriteLine(type == LogType.Exception && stack.Length > 0 ? line + Environment.NewLine + stack : line);
            }
            if (t_InHandler) return;   // a handler that logs does not call the handlers again
            t_InHandler = true;
            try
            {
                EngineHost.RaiseLog(line);
                Application.RaiseLog(text, stack, type);
            }
            finally { t_InHandler = false; }
        }
    }
}
