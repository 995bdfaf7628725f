// Stand-in for Unity's Application, Screen, Cursor, PlayerPrefs and Debug: platform state the host sets and reads back.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string productName { get; } = "Game";
        public static string persistentDataPath { get; internal set; } = Path.Combine(Environment.CurrentDirectory, "data");
        public static string streamingAssetsPath { get; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool runInBackground { get; set; }
        public static bool isEditor => false;
        /// <summary>Set when the game asks to quit; the host ends its run.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// Nothing ends here, unlike Unity, where Quit shuts the player down; the host must read
        /// quitRequested.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        internal static Resolution desktop = new Resolution { width = 1920, height = 1080 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>The desktop's resolution in a window, or the chosen one in full screen.</summary>
        public static Resolution currentResolution => fullScreen ? new Resolution { width = width, height = height } : desktop;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size applies at once, whereas Unity switches resolution only when the
            // current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset(int desktopWidth, int desktopHeight)
        {
            desktop = new Resolution { width = desktopWidth, height = desktopHeight };
            width = desktopWidth;
            height = desktopHeight;
            fullScreen = true;
        }
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        internal static Texture2D current;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Values live only in this dictionary for the run and are never written to disk, unlike
        /// Unity's PlayerPrefs.
        /// </summary>
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => StandIn.Engine.Write("log", message);
        public static void LogWarning(object message) => StandIn.Engine.Write("warning", message);
        public static void LogError(object message) => StandIn.Engine.Write("error", message);
    }
}
