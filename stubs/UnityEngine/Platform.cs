// Stand-in for the Unity engine's platform services (UnityEngine): Time, Application, PlayerPrefs, SystemInfo,
// Screen, Input and Debug, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal const float frameLength = 1f / 30f;
        internal static double now;

        public static float timeScale = 1f;
        public static float time { get { return (float)now; } }
        /// <summary>
        /// This is a fixed 1/30 s times timeScale here; Unity measures the time the last frame
        /// really took.
        /// </summary>
        public static float deltaTime { get { return frameLength * timeScale; } }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            now += (double)frameLength * timeScale;
        }

        internal static void Reset()
        {
            now = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, IPhonePlayer, Android, LinuxPlayer
    }

    public enum SystemLanguage
    {
        English, French, Portuguese, Spanish, ChineseSimplified, ChineseTraditional
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host ends its loop on it.</summary>
        public static bool quitRequested;
        public static int targetFrameRate = -1;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string bundleIdentifier { get { return "com.example.standin"; } }

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from GAME_DATA, or is save under the working directory, and it
                // is created on each read; Unity uses a fixed folder per platform and app.
                string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "save");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANG"), true, out SystemLanguage l) ? l : SystemLanguage.English; }
        }

        /// <summary>
        /// This only prints the URL; Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            quitRequested = true;
        }
    }

    /// <summary>Kept as a JSON file (playerprefs.json) in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
            if (values == null || loadedFrom != path)
            {
                values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                loadedFrom = path;
            }
            return values;
        }

        static void Set(string key, string value)
        {
            Values()[key] = value;
            // The file is written on every set; Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values().TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values().TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        static void Save() { File.WriteAllText(Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonSerializer.Serialize(Values())); }

        internal static void Reset() { values = null; }
    }

    public static class SystemInfo
    {
        public static bool supportsRenderTextures { get { return true; } }

        /// <summary>Made once from a Guid and kept in persistentDataPath/device_id.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(path))
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 800 by 480 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 800; } }
        public static int height { get { return 480; } }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Host side: the key reads as pressed (GetKeyDown) during the next frame.</summary>
        public static void PressKey(KeyCode key) { down.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static Logger logger { get; } = new Logger();

        public static void Log(object message)
        {
            if (logger.logEnabled)
                Console.WriteLine(message);
        }
    }
}
