using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace MobileTime_vNext
{
    /// <summary>
    /// The in-memory debug log of this session: Log records only while verbose logging is on,
    /// LogLine always; the dashboard writes the text to a file or sends it to the server.
    /// </summary>
    public static class DM
    {
        static readonly List<string> lines = new List<string>();

        public static string Text { get { lock (lines) return string.Join(Environment.NewLine, lines); } }

        public static void SetVerboseLogging() => App.VerboseLogging = true;

        public static void Clear() { lock (lines) lines.Clear(); }

        public static void LogLine(string line = "") { lock (lines) lines.Add(line); }

        public static void Log(string tag, string message)
        {
            if (App.VerboseLogging)
                LogLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [" + tag + "] " + message);
        }

        public static void LogDeviceInfo() => LogLine("Device: " + Device.RuntimePlatform + " " + Device.Idiom + ", OS: " + Environment.OSVersion);
    }
}
