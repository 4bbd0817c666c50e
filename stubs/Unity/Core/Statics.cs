// Stand-in for the game engine's Debug, Time, Input, KeyCode, Application and Screen (UnityEngine); see README.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Prints one line per message: "[Log] msg", "[Warning] msg", "[Error] msg". Safe from any thread.</summary>
    public static class Debug
    {
        private static readonly object Gate = new object();

        public static void Log(object message) => Write("Log", message);

        public static void LogWarning(object message) => Write("Warning", message);

        public static void LogError(object message) => Write("Error", message);

        private static void Write(string level, object message)
        {
            lock (Gate)
            {
                Console.WriteLine($"[{level}] {message}");
            }
        }
    }

    /// <summary>Frame times, set by EngineHost.Frame.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        Return = 13,
    }

    public static class Input
    {
        /// <summary>True during the frame after EngineHost.PressKey(key).</summary>
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
    }

    public static class Application
    {
        public static string version { get; set; } = "";

        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".armrehab");

        /// <summary>The program's folder.</summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
    }

    /// <summary>The stand-in's screen: a blank surface of width x height pixels.</summary>
    public static class Screen
    {
        public static bool fullScreen { get; set; }
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
