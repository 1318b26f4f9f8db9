/*
 * Reads and writes text, bytes and JSON under a "Cache" folder inside
 * Application.persistentDataPath, and reads JSON configs shipped in Resources. Every cache path
 * goes through GetFullPath, and every write goes through PrepareFullPath, which creates any
 * missing folders first. A missing file loads as null or default(T) instead of throwing. JSON goes
 * through Newtonsoft, with the caller's settings or a new default settings object.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Common.Utils
{
    /// <summary>
    /// Reads and writes files in the app's cache folder, and JSON configs shipped in Resources.
    /// Paths are relative to the cache folder.
    /// </summary>
    public static class FileManager
    {
        public static string CacheFolderPath
        {
            // Built again on each read, so "/data" as persistentDataPath gives "/data/Cache".
            get { return Path.Combine(Application.persistentDataPath, "Cache"); }
        }

        public static JsonSerializerSettings DefaultSerializerSettings
        {
            // Each call returns a new object, so changing one returned instance leaves the others
            // as they were.
            get { return new JsonSerializerSettings(); }
        }

        public static bool IsFileExists(string filePath)
        {
            return File.Exists(GetFullPath(filePath));
        }

        public static void DeleteFile(string filePath)
        {
            var fullPath = GetFullPath(filePath);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        public static string Load(string filePath)
        {
            var fullPath = GetFullPath(filePath);
            return File.Exists(fullPath) ? File.ReadAllText(fullPath) : null;
        }

        public static T Load<T>(string filePath, JsonSerializerSettings serializerSettings = null)
        {
            var json = Load(filePath);
            // An empty file gives default(T) just as a missing file does: null for classes, zero
            // for numbers.
            return string.IsNullOrEmpty(json)
                ? default(T)
                : JsonConvert.DeserializeObject<T>(json, serializerSettings ?? DefaultSerializerSettings);
        }

        public static void Save(string filePath, string text)
        {
            File.WriteAllText(PrepareFullPath(filePath), text);
        }

        public static void Save<T>(string filePath, T data, JsonSerializerSettings serializerSettings = null)
        {
            Save(filePath, JsonConvert.SerializeObject(data, serializerSettings ?? DefaultSerializerSettings));
        }

        public static void SaveBytes(string filePath, byte[] bytes)
        {
            File.WriteAllBytes(PrepareFullPath(filePath), bytes);
        }

        public static byte[] LoadBytes(string filePath)
        {
            var fullPath = GetFullPath(filePath);
            return File.Exists(fullPath) ? File.ReadAllBytes(fullPath) : null;
        }

        /// <summary>
        /// Resources.Load takes paths without the extension, so a trailing ".json" is dropped.
        /// </summary>
        public static T LoadFromResources<T>(string filePath, JsonSerializerSettings serializerSettings = null)
        {
            // For example, "Configs/ads.JSON" becomes "Configs/ads", because the check ignores
            // case.
            var resourcePath = filePath.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
                ? filePath.Substring(0, filePath.Length - ".json".Length)
                : filePath;
            var textAsset = Resources.Load<TextAsset>(resourcePath);
            if (textAsset == null)
            {
                Debug.LogWarning(string.Format("FileManager: resource {0} not found", filePath));
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(textAsset.text, serializerSettings ?? DefaultSerializerSettings);
        }

        public static void DeleteCache()
        {
            if (Directory.Exists(CacheFolderPath))
            {
                // The delete is recursive, so every cached file and subfolder goes with it.
                Directory.Delete(CacheFolderPath, true);
            }
        }

        private static string GetFullPath(string filePath)
        {
            // Path.Combine returns an absolute filePath unchanged, so only relative paths end up
            // under the cache folder.
            return Path.Combine(CacheFolderPath, filePath);
        }

        private static string PrepareFullPath(string filePath)
        {
            var fullPath = GetFullPath(filePath);
            // A nested path such as "Images/Banner_en.png" needs its folder, here
            // ".../Cache/Images", to exist before the write.
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            return fullPath;
        }
    }
}
