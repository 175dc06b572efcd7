// Stand-in for UnityEngine.Debug (Unity engine): logs to the console and to Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        internal static void Write(LogType type, string message, string stack = "", string console = null)
        {
            if (Host.LogToConsole)
            {
                string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : "[" + type + "] ";
                Console.WriteLine(prefix + (console ?? message));
            }
            Application.RaiseLog(message, stack, type);
        }
        static string Str(object o) => o == null ? "Null" : o.ToString();

        public static void Log(object message) => Write(LogType.Log, Str(message));
        /// <summary>
        /// Here and in the other context overloads the context object is dropped. Unity keeps it
        /// with the log entry so the editor can select that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Str(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Str(message));
        public static void LogError(object message) => Write(LogType.Error, Str(message), new StackTrace(1, true).ToString());
        public static void LogError(object message, Object context) => Write(LogType.Error, Str(message), new StackTrace(1, true).ToString());
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), new StackTrace(1, true).ToString());
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args), new StackTrace(1, true).ToString());
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
            => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", exception.ToString());
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message)); }

        /// <summary>
        /// DrawLine and DrawRay draw nothing here. Unity draws the line in the Scene view for the
        /// given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
    }
}
