// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): a real key store saved to a file under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> store;   // int, float or string values; null until first use

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Store
        {
            get
            {
                if (store != null) return store;
                store = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return store;
                foreach (string[] e in JsonSerializer.Deserialize<string[][]>(File.ReadAllText(FilePath)))
                    store[e[1]] = e[0] == "i" ? int.Parse(e[2], CultureInfo.InvariantCulture)
                        : e[0] == "f" ? float.Parse(e[2], CultureInfo.InvariantCulture) : (object)e[2];
                return store;
            }
        }

        public static void SetInt(string key, int value) { Store[key] = value; }
        public static void SetFloat(string key, float value) { Store[key] = value; }
        public static void SetString(string key, string value) { Store[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) => Store.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Store.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Store.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Store.ContainsKey(key);

        public static void Save()
        {
            var entries = new List<string[]>();
            foreach (var kv in Store)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string text = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : (string)kv.Value;
                entries.Add(new[] { type, kv.Key, text });
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(entries));
        }

        // Stand-in only: forgets the in-memory store so the next use reads the saved file (an app restart).
        public static void ReloadFromDisk() { store = null; }

        // EngineLoop.Reset: an empty store, not read from the file.
        internal static void ResetStore() { store = new Dictionary<string, object>(); }
    }
}
