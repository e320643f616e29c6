// Stand-in for UnityEngine.PlayerPrefs (kept in a JSON file in Application.persistentDataPath) and
// UnityEngine.Application (persistentDataPath can be moved with the PERSISTENT_DATA_PATH variable).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mivitec");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        /// <summary>Raised by Quit; the host ends the program.</summary>
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
        /// <summary>
        /// The URL is only logged, where Unity would open it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                return prefs;
            }
        }

        static T Get<T>(string key, T fallback) => Prefs.TryGetValue(key, out var v) ? (T)Convert.ChangeType(v, typeof(T)) : fallback;
        /// <summary>
        /// Every set writes the whole file. Unity keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));

        /// <summary>Forgets what was read, so the next access reads the file again (after persistentDataPath moves).</summary>
        public static void Reload() => prefs = null;
    }
}
