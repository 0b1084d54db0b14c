// Stand-in for Unity's Debug, Application, PlayerPrefs, Screen, Cursor, SystemInfo, Display, QualitySettings,
// GUIUtility and Gizmos (Unity engine). Paths are folders the host sets; logs go to standard output and a log file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static StreamWriter logFile;
        static string logPath;
        /// <summary>The log file that every message is also written to (beside standard output).</summary>
        public static string LogFilePath => Path.Combine(Application.persistentDataPath, "Player.log");
        /// <summary>
        /// Always true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        /// <summary>
        /// The context argument is never used here; Unity uses it to link the message to an object
        /// in the editor.
        /// </summary>
        static void Write(LogType type, object message, Object context)
        {
            var line = (type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : $"[{type}] ") + (message ?? "Null");
            lock (typeof(Debug))
            {
                Console.Out.WriteLine(line);
                try
                {
                    if (logPath != LogFilePath) { logFile?.Dispose(); logPath = LogFilePath; Directory.CreateDirectory(Path.GetDirectoryName(logPath)); logFile = new StreamWriter(logPath, true) { AutoFlush = true }; }
                    logFile.WriteLine(line);
                }
                catch (IOException) { }
            }
        }
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception, null);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        /// <summary>
        /// Only logs a warning here; Unity pauses the editor and does nothing in a player.
        /// </summary>
        public static void Break() => Write(LogType.Warning, "Debug.Break", null);
    }

    public enum RuntimePlatform { WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        static string persistent = Path.Combine(Path.GetTempPath(), "Program", "persistent");
        /// <summary>The user's data folder; the host sets it (PlayerPrefs and the log follow it).</summary>
        public static string persistentDataPath { get => persistent; set { persistent = value; PlayerPrefs.Unload(); } }
        public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "Program", "cache");
        public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "Program", "data");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Path.GetTempPath(), "Program", "data", "StreamingAssets");
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "Program";
        public static string companyName { get; set; } = "";
        public static string identifier { get; set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        /// <summary>
        /// Always WindowsPlayer here, even on Linux; Unity reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every URL that Application.OpenURL was asked to open (the stand-in opens no browser).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static event Action quitting;

        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log($"Application.OpenURL: {url}"); }
        public static void Quit() { PlayerPrefs.Save(); EngineLoop.Quit(); }
        /// <summary>
        /// The exit code is ignored here; Unity uses it as the process exit code.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        internal static void RaiseQuitting() => quitting?.Invoke();
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>Key/value preferences kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                        values[pair.Key] = pair.Value is long l ? (int)l : pair.Value is double d ? (float)d : pair.Value;
                return values;
            }
        }
        internal static void Unload() => values = null;

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static Resolution[] resolutions { get; set; } =
            { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
        /// <summary>
        /// Fixed at 96 here; Unity reports the screen's real DPI, or 0 when it is unknown.
        /// </summary>
        public static float dpi => 96f;
        /// <summary>
        /// Takes effect at once here; Unity switches the resolution when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
        public static void SetResolution(int width, int height, FullScreenMode mode) { Screen.width = width; Screen.height = height; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
    }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        /// <summary>
        /// Does nothing here; Unity changes the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
    public enum CursorMode { Auto, ForceSoftware }

    public static class SystemInfo
    {
        /// <summary>A stable id for this machine and user, as Unity gives one per device.</summary>
        public static string deviceUniqueIdentifier => Guid.Parse(System.Security.Cryptography.MD5.HashData(
            System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName)).AsSpan().ToArray() is var b ? new Guid(b).ToString() : "").ToString("N");
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public static Display main => displays[0];
        public bool active { get; private set; } = true;
        public int systemWidth => Screen.width;
        public int systemHeight => Screen.height;
        public void Activate() => active = true;
    }

    public static class QualitySettings
    {
        public static string[] names { get; set; } = { "Low", "Medium", "High", "Ultra" };
        static int level = 2;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Kept in memory only here; Unity reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
