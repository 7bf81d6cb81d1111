// Stand-in for Unity's UnityEngine.Application, Screen, Display, Cursor and QualitySettings: paths under HOME, settings kept as set.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        static string Home { get { return Environment.GetEnvironmentVariable("HOME") ?? Path.GetTempPath(); } }
        public static string companyName { get { return "Velretec"; } }
        public static string productName { get { return "TalteTix"; } }
        public static string version { get; set; } = "1.0.0";
        public static string dataPath { get { return Path.Combine(Home, ".local", "share", companyName, productName, productName + "_Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string persistentDataPath { get { return Path.Combine(Home, ".config", "unity3d", companyName, productName); } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Unity opens the URL in a browser or handler, but this stub only logs it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Unity closes the player here; this stub only sets EngineLoop.QuitRequested and leaves
        /// quitting to the host.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }

        internal static void Reset() { targetFrameRate = -1; runInBackground = false; }
    }

    public static partial class Screen
    {
        /// <summary>
        /// Screen size stays fixed at 1920 by 1080 here instead of reporting the real screen.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; }
    }

    public partial class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public bool active { get; private set; } = true;
        public int renderingWidth { get { return 1920; } }
        public int renderingHeight { get { return 1080; } }
        public void Activate() { active = true; }
    }

    public static partial class Cursor
    {
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; Cursor.hotspot = hotspot; }
        internal static void Reset() { texture = null; hotspot = Vector2.zero; }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static partial class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        internal static void Reset() { vSyncCount = 1; }
    }
}
