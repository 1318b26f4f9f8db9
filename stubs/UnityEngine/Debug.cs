// Stand-in for UnityEngine.Debug (Unity cannot run here): log calls print to the console; isDebugBuild is
// false unless the host sets it; drawing calls do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object Gate = new object();

        /// <summary>False by default, as in a release build; the host may set it.</summary>
        public static bool isDebugBuild { get; set; }

        private static void Write(string prefix, object message)
        {
            lock (Gate)
            {
                Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
            }
        }

        public static void Log(object message) => Write(string.Empty, message);

        public static void Log(object message, Object context) => Write(string.Empty, message);

        public static void LogFormat(string format, params object[] args) => Write(string.Empty, string.Format(format, args));

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogWarning(object message, Object context) => Write("Warning: ", message);

        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogError(object message, Object context) => Write("Error: ", message);

        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));

        public static void LogException(Exception exception) => Write("Exception: ", exception);

        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }
}
