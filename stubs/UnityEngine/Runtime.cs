// Stand-in for the Unity engine (Time, Application, Screen, SleepTimeout, SystemInfo, Debug): simulated clock and an Android-like device.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    // The clock advances only through Engine.Step.
    public static class Time
    {
        static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime;
        static int s_FrameCount;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Unity measures wall-clock time here, which also moves within a frame, but this stub
        /// returns the simulated unscaled clock, which changes only when a frame is stepped.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance(float dt)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = dt;
            s_UnscaledTime += dt;
            // Unity caps deltaTime at Time.maximumDeltaTime, while here a long step passes through
            // whole, scaled only by timeScale.
            s_DeltaTime = dt * timeScale;
            s_Time += s_DeltaTime;
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(Engine.AssetsRoot, "StreamingAssets"); } }
        public static string dataPath { get { return Engine.AssetsRoot; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The platform is fixed at Android whatever the host is, whereas Unity reports the
        /// platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
        public static string version { get { return "1.0.0"; } }
        public static string identifier { get { return "com.example.funmatch"; } }

        public static void Quit() { Engine.QuitRequested = true; }

        public static void OpenURL(string url)
        {
            // The URL is recorded and logged rather than opened, whereas Unity hands it to the
            // system browser or app.
            Engine.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; }
        /// <summary>
        /// The safe area is always the whole screen, whereas Unity reports the area clear of
        /// notches and system bars, which can be smaller.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            SetResolution(720, 1280, true);
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.Portrait;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Android Phone"; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29"; } }

        // Stable for one persistent data folder, as a device id is stable for one device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Engine.PersistentDataPath ?? ""));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    // Messages go to stderr only when the environment variable UNITY_LOG=1 is set (errors regardless of logEnabled);
    // errors and exceptions are also kept in Engine.Errors.
    public static class Debug
    {
        static readonly bool s_Print = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

        public static ILogger unityLogger { get; } = new Logger();

        static void Write(string kind, object message, bool error)
        {
            string text = message == null ? "Null" : message.ToString();
            if (error) Engine.Errors.Add(text);
            if (s_Print && (unityLogger.logEnabled || error)) Console.Error.WriteLine("[" + kind + "] " + text);
        }

        public static void Log(object message) { Write("Log", message, false); }
        public static void Log(object message, Object context) { Write("Log", message, false); }
        public static void LogWarning(object message) { Write("Warning", message, false); }
        public static void LogWarning(object message, Object context) { Write("Warning", message, false); }
        public static void LogError(object message) { Write("Error", message, true); }
        public static void LogError(object message, Object context) { Write("Error", message, true); }
        public static void LogException(Exception exception) { Write("Exception", exception, true); }
        public static void LogException(Exception exception, Object context) { Write("Exception", exception, true); }

        public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed", true); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert", message, true); }
    }
}
