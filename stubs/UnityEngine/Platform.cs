// Stand-in for the Unity engine (headless): Application, Screen, Input, Debug and the device
// settings the scripts read. The player and tests set them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, LinuxPlayer }

    public static class Application
    {
        /// <summary>src/ of the project, which plays Unity's Assets folder.</summary>
        public static string dataPath { get; set; }
        /// <summary>
        /// Settable here, as is internetReachability below, so the player and tests can change
        /// them; Unity exposes both read-only.
        /// </summary>
        public static string persistentDataPath { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Fixed answers: Android, not the editor, and version "1.0", whatever the host runs on;
        /// Unity reports the real ones.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string version { get { return "1.0"; } }

        static Application()
        {
            dataPath = FindAssets();
            persistentDataPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH")
                ?? Path.Combine(Path.GetTempPath(), "clawgame-persistent");
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        static string FindAssets()
        {
            string env = Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");
            if (env != null) return env;
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string src = Path.Combine(d.FullName, "src");
                if (File.Exists(Path.Combine(src, "Game.csproj"))) return src;
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src");
        }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        static string streaming;

        /// <summary>src/StreamingAssets unless set (tests point it at their own server list).</summary>
        public static string streamingAssetsPath
        {
            get { return streaming ?? Path.Combine(dataPath, "StreamingAssets"); }
            set { streaming = value; }
        }

        /// <summary>
        /// Only logs the URL and records it in OpenedUrls for tests to check; Unity hands it to the
        /// system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
            OpenedUrls.Add(url);
        }

        /// <summary>
        /// Sets Engine.Quit rather than closing the application as a Unity player does.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Quit = true;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable and reset to 1080 by 1920 portrait; Unity's are read-only and come from the
        /// device.
        /// </summary>
        public static int width { get; set; }
        public static int height { get; set; }
        public static ScreenOrientation orientation { get; set; }
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// A fixed 320 rather than the device's measured density.
        /// </summary>
        public static float dpi { get { return 320f; } }

        static Screen() { Reset(); }

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
            orientation = ScreenOrientation.Portrait;
        }

        /// <summary>Turns the device: swaps the sides and the orientation (the player's rotate).</summary>
        public static void Rotate()
        {
            int w = width;
            width = height;
            height = w;
            orientation = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static readonly Queue<Touch[]> pending = new Queue<Touch[]>();
        static readonly HashSet<int> mouseDown = new HashSet<int>();
        static readonly HashSet<int> mouseUp = new HashSet<int>();
        static readonly HashSet<int> mouseHeld = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }
        public static bool GetMouseButton(int button) { return mouseHeld.Contains(button); }

        /// <summary>Queues a tap at screen pixel (x, y): a touch that begins in one frame and ends in the next.</summary>
        public static void Tap(float x, float y)
        {
            Vector2 p = new Vector2(x, y);
            pending.Enqueue(new Touch[] { new Touch { position = p, phase = TouchPhase.Began } });
            pending.Enqueue(new Touch[] { new Touch { position = p, phase = TouchPhase.Ended } });
        }

        /// <summary>Queues a one-finger swipe from one point to another over three frames.</summary>
        public static void Swipe(Vector2 from, Vector2 to)
        {
            pending.Enqueue(new Touch[] { new Touch { position = from, phase = TouchPhase.Began } });
            pending.Enqueue(new Touch[] { new Touch { position = (from + to) * 0.5f, deltaPosition = (to - from) * 0.5f, phase = TouchPhase.Moved } });
            pending.Enqueue(new Touch[] { new Touch { position = to, deltaPosition = (to - from) * 0.5f, phase = TouchPhase.Ended } });
        }

        internal static void BeginFrame()
        {
            touches.Clear();
            if (pending.Count > 0) touches.AddRange(pending.Dequeue());
            // As a phone does by default (simulateMouseWithTouches), the first touch is also mouse
            // button 0: down as it begins, up as it ends, the pointer where it is.
            if (touches.Count == 0) return;
            mousePosition = touches[0].position;
            if (touches[0].phase == TouchPhase.Began) { mouseDown.Add(0); mouseHeld.Add(0); }
            if (touches[0].phase == TouchPhase.Ended) { mouseUp.Add(0); mouseHeld.Remove(0); }
        }

        internal static void EndFrame()
        {
            mouseDown.Clear();
            mouseUp.Clear();
        }

        internal static void Reset()
        {
            touches.Clear();
            pending.Clear();
            mouseDown.Clear();
            mouseUp.Clear();
            mouseHeld.Clear();
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Log lines at or above this level go to stderr (Log shows everything).</summary>
        public static LogType Level = Environment.GetEnvironmentVariable("GAME_LOG") != null ? LogType.Log : LogType.Warning;
        public static event Action<string, LogType> logMessageReceived;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (logMessageReceived != null) logMessageReceived(text, type);
            if (type > Level && type != LogType.Exception) return;
            string log = Environment.GetEnvironmentVariable("GAME_LOG");
            if (log != null && log.Contains("/")) File.AppendAllText(log, "[" + type + "] " + text + "\n");
            else Console.Error.WriteLine("[" + type + "] " + text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception ex) { Write(LogType.Exception, ex); }
        /// <summary>
        /// Does nothing; Unity breaks into an attached native debugger.
        /// </summary>
        public static void DebugBreak() { }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static string GetString(string key, string def = "") { object v; return values.TryGetValue(key, out v) ? (string)v : def; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int def = 0) { object v; return values.TryGetValue(key, out v) ? (int)v : def; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        /// <summary>
        /// Does nothing: values live only in memory for the run and are lost at exit, while Unity
        /// writes them to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain property that never reaches the operating system's clipboard, unlike Unity's.
        /// </summary>
        public static string systemCopyBuffer { get; set; }
    }
}
