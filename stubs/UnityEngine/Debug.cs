// Stand-in for Unity's Debug, LogType and Application (UnityEngine): logs go to stdout and logMessageReceived.
using System;
using System.Diagnostics;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", "");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", "");
        public static void LogException(Exception exception)
        {
            // The top frame, and the first script frame below it when the top one is inside the stand-in.
            var methods = new StackTrace(exception, false).GetFrames().Select(f => f.GetMethod()).Where(m => m != null).ToList();
            var shown = methods.Take(1).Concat(methods.Where(m => m.Module.Assembly != typeof(Debug).Assembly).Take(1)).Distinct();
            string trace = string.Join(" <- ", shown.Select(m => $"{m.DeclaringType?.FullName}.{m.Name}"));
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", trace);
        }

        static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type switch { LogType.Log => "", LogType.Warning => "Warning: ", LogType.Exception => "Exception: ", _ => "Error: " };
            Console.WriteLine(prefix + message + (stackTrace == "" ? "" : " (at " + stackTrace + ")"));
            Application.Raise(message, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        public static bool isPlaying => true;
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static void Quit() => PlayerLoop.quitRequested = true;
        // Nothing is drawn, so the picture is an empty file; a relative name goes under persistentDataPath.
        public static void CaptureScreenshot(string filename) => System.IO.File.WriteAllBytes(System.IO.Path.Combine(persistentDataPath, filename), new byte[0]);
    }
}
