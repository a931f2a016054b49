// Stand-in for Unity's platform services: the application, file requests, saved prefs, the log
// and the analytics service (which only prints each event).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;

        /// <summary>The StreamingAssets folder beside the program, as in a built player.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    /// <summary>Reads a file path or file:// url at once.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            text = File.ReadAllText(url.StartsWith("file://") ? url.Substring(7) : url);
        }

        public bool isDone => true;
        public string text { get; }

        /// <summary>Nothing to release: the file was read whole.</summary>
        public void Dispose() { }
    }

    /// <summary>Saved key-values, kept in one file in Folder (the user's local data folder unless set).</summary>
    public static class PlayerPrefs
    {
        static string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin");
        static Dictionary<string, string> values;

        public static string Folder
        {
            get => folder;
            set { folder = value; values = null; }
        }

        static string FilePath => Path.Combine(folder, "playerprefs.txt");

        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("Analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}
