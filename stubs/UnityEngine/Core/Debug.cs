// Stand-in for the Unity engine's Debug and Profiler (UnityEngine, UnityEngine.Profiling): logs to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// Nothing is recorded here. Unity's profiler records these samples in the editor and in
        /// development builds.
        /// </summary>
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}
