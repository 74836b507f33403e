// Stand-in for UnityEngine.PlayerPrefs: the keys live in a file under Application.persistentDataPath,
// written on every change and read on first use (again after Application.Configure or EngineLoop.Reset,
// which is how a program restart looks here).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object _lock = new object();
        private static Dictionary<string, string[]> _prefs;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        /// <summary>Forgets what was read, so the next call reads the file again.</summary>
        internal static void Unload()
        {
            lock (_lock)
                _prefs = null;
        }

        private static Dictionary<string, string[]> Prefs
        {
            get
            {
                if (_prefs == null)
                {
                    string path = FilePath;
                    _prefs = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
                        : new Dictionary<string, string[]>();
                }
                return _prefs;
            }
        }

        private static void Set(string key, string type, string value)
        {
            lock (_lock)
            {
                Prefs[key] = new[] { type, value };
                Write();
            }
        }

        private static string Get(string key, string type)
        {
            lock (_lock)
                return Prefs.TryGetValue(key, out string[] entry) && entry[0] == type ? entry[1] : null;
        }

        private static void Write()
        {
            string path = FilePath;
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(Prefs));
            File.Move(path + ".tmp", path, true);
        }

        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => Set(key, "string", value ?? string.Empty);

        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue) => Get(key, "string") ?? defaultValue;

        public static string GetString(string key) => GetString(key, string.Empty);

        public static bool HasKey(string key)
        {
            lock (_lock)
                return Prefs.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                if (Prefs.Remove(key))
                    Write();
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                Prefs.Clear();
                Write();
            }
        }
    }
}
