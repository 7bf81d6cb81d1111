// Stand-in for Unity's UnityEngine.Debug: each message is one line on standard output.
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        static readonly object gate = new object();
        /// <summary>
        /// Standard output only; Unity's log also keeps a stack trace.
        /// </summary>
        static void Write(string level, object message)
        {
            lock (gate)
            {
                Console.Out.WriteLine(level + (message == null ? "Null" : message.ToString()));
                Console.Out.Flush();
            }
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }
}
