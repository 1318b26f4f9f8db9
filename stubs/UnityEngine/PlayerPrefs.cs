// Stand-in for UnityEngine.PlayerPrefs (Unity cannot run here): an in-memory key/value store; EngineHost.Reset
// (and DeleteAll) clears it.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The store lives only in memory for the process in this stub, unlike Unity, which keeps
    /// preferences between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static void SetFloat(string key, float value) { Values[key] = value; }

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static string GetString(string key) => GetString(key, string.Empty);

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => key != null && Values.ContainsKey(key);

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void DeleteAll() { Values.Clear(); }

        /// <summary>
        /// Save does nothing in this stub; Unity writes the stored preferences to persistent
        /// storage.
        /// </summary>
        public static void Save()
        {
        }
    }
}
