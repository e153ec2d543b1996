// Stand-in for the Unity engine (UnityEngine.Time, Debug, Application, RuntimePlatform, SystemLanguage, Screen,
// ScreenOrientation, SystemInfo, QualitySettings, Caching): the player sets the paths, platform and screen;
// Debug writes to the console; OpenURL logs the URL and keeps it in OpenedURLs; Quit ends EnginePlayer.Run.
using System;
using System.IO;

namespace UnityEngine
{
    // Frame N starts at time (N - 1) / 30 s; there is no time scale, so the real-time clocks run with it.
    public static class Time
    {
        /// <summary>
        /// This value is fixed in this stub; Unity measures how long each frame took.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get { return time; } }

        internal static void Advance()
        {
            if (frameCount > 0) time = frameCount * deltaTime;
            frameCount++;
        }
        internal static void Reset() { frameCount = 0; time = 0f; }
    }

    public static class Debug
    {
        /// <summary>
        /// This is always false here; in Unity it is true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Catalan = 5, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese
    }

    public static class Application
    {
        static readonly string _Root = Path.Combine(Path.GetTempPath(), "UnityStandIn");

        public static string persistentDataPath { get; set; }
        public static string temporaryCachePath { get; set; }
        public static string dataPath { get; set; }
        public static RuntimePlatform platform { get; set; }
        public static string version { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static int targetFrameRate { get; set; }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

        public static readonly System.Collections.Generic.List<string> OpenedURLs = new System.Collections.Generic.List<string>();

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); OpenedURLs.Add(url); }
        public static void Quit() { EnginePlayer.QuitRequested = true; }

        internal static void Reset()
        {
            persistentDataPath = Path.Combine(_Root, "persistent");
            temporaryCachePath = Path.Combine(_Root, "cache");
            dataPath = Path.Combine(_Root, "Data");
            platform = RuntimePlatform.WindowsPlayer;
            version = "1.0";
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
            OpenedURLs.Clear();
        }
        static Application() { Reset(); }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    // On a mobile platform, turning the screen between portrait and landscape swaps width and height.
    public static class Screen
    {
        static ScreenOrientation? _Orientation;

        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }
        public static ScreenOrientation orientation
        {
            get { return _Orientation ?? (width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait); }
            set {
                // Setting AutoRotation or Unknown is ignored here; in Unity, setting AutoRotation
                // lets the screen turn with the device.
                if (value == ScreenOrientation.AutoRotation || value == ScreenOrientation.Unknown) return;
                _Orientation = value;
                bool theLandscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if (Application.isMobilePlatform && theLandscape != width > height) {
                    int theWidth = width;
                    width = height;
                    height = theWidth;
                }
            }
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            dpi = 96f;
            _Orientation = null;
        }
        static Screen() { Reset(); }
    }

    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
        public static bool supportsRenderTextures { get { return true; } }
    }

    // Quality levels change nothing, as nothing is drawn.
    public static class QualitySettings
    {
        public static string[] names { get; set; }
        public static int vSyncCount { get; set; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }

        internal static void Reset()
        {
            names = new[] { "Low", "Medium", "High" };
            vSyncCount = 1;
        }
        static QualitySettings() { Reset(); }
    }

    // Nothing is cached: bundles are read from the files the code downloads itself.
    public static class Caching
    {
        public static bool ClearCache() { return true; }
    }
}
