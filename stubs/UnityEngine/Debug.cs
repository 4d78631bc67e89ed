// Stand-in for the Unity engine (UnityEngine): Debug logging to the console and to Application.logMessageReceived(Threaded).
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>Where the log lines go (the console's error stream, so the loop's own output stays clean).</summary>
        internal static System.IO.TextWriter Output = Console.Error;

        /// <summary>
        /// This is always true here, while Unity gives false in a non-development player build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ";
            // An exception's log carries its stack, as Unity's console shows it.
            string text = type == LogType.Exception && !string.IsNullOrEmpty(stackTrace) ? prefix + message + "\n" + stackTrace : prefix + message;
            lock (Output) Output.WriteLine(text);
            Application.RaiseLog(message, stackTrace, type);
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        private static string Stack() { return new System.Diagnostics.StackTrace(2, false).ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message), Stack()); }
        /// <summary>
        /// The context object is ignored by this and the other context overloads; Unity uses it to
        /// link the console entry to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, Text(message), Stack()); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), Stack()); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), Stack()); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message), Stack()); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), Stack()); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), Stack()); }
        public static void LogError(object message, Object context) { Write(LogType.Error, Text(message), Stack()); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), Stack()); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            // As Unity's console: the innermost exception and its stack, then each outer one as "Rethrow as".
            Exception inner = exception;
            while (inner.InnerException != null) inner = inner.InnerException;
            string stack = inner.StackTrace ?? "";
            for (Exception e = inner; e != exception; )
            {
                Exception outer = exception;
                while (outer.InnerException != e) outer = outer.InnerException;
                stack += "\nRethrow as " + outer.GetType().Name + ": " + outer.Message + "\n" + (outer.StackTrace ?? "");
                e = outer;
            }
            Write(LogType.Exception, inner.GetType().Name + ": " + inner.Message, stack);
        }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", Stack()); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message), Stack()); }

        /// <summary>Draws nothing: there is no scene view.</summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
