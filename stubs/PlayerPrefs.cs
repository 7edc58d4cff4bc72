// Stand-in for the Unity engine's PlayerPrefs. Not Unity's code: ints, floats and strings kept in a
// JSON file, $PLAYERPREFS_FILE or else playerprefs.json in the working directory, read on first
// use and written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p != "" ? p : "playerprefs.json";

        static Store Data => store ??= File.Exists(Path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(Path)) : new Store();

        internal static void Unload() => store = null;

        static void Set<T>(Dictionary<string, T> target, string key, T value)
        {
            DeleteKey(key);
            target[key] = value;
            Save();
        }

        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        /// <summary>
        /// Unity's PlayerPrefs.DeleteKey is public; here it is private and used only by Set, so a
        /// test cannot remove a key.
        /// </summary>
        static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static int GetInt(string key) => Data.ints.TryGetValue(key, out int v) ? v : 0;
        public static float GetFloat(string key) => Data.floats.TryGetValue(key, out float v) ? v : 0;
        public static string GetString(string key) => Data.strings.TryGetValue(key, out string v) ? v : "";
        public static void SetInt(string key, int value) => Set(Data.ints, key, value);
        public static void SetFloat(string key, float value) => Set(Data.floats, key, value);
        public static void SetString(string key, string value) => Set(Data.strings, key, value);
        public static void Save() => File.WriteAllText(Path, JsonSerializer.Serialize(Data));
    }
}
