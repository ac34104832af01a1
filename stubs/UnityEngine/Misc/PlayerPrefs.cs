// Stands in for Unity's PlayerPrefs: one value per key, kept as JSON in the file "prefs" under
// Application.persistentDataPath (where Unity keeps it on Linux); loaded on first use, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

        static Store Data
        {
            get
            {
                string p = FilePath;
                if (store == null || p != loadedFrom)
                {
                    loadedFrom = p;
                    store = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p)) ?? new Store() : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.Int.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.Float.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.String.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.Int.ContainsKey(key) || Data.Float.ContainsKey(key) || Data.String.ContainsKey(key);

        /// <summary>
        /// Each setter, like DeleteKey and DeleteAll, rewrites the whole file at once; Unity keeps
        /// changes in memory and writes them on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.Int[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.Float[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.String[key] = value; Save(); }
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }

        static void Remove(string key) { Data.Int.Remove(key); Data.Float.Remove(key); Data.String.Remove(key); }

        public static void Save()
        {
            Store s = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s));
        }
    }
}
