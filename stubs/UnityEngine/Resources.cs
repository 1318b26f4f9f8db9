// Stand-in for UnityEngine.Resources and UnityEngine.TextAsset (Unity cannot run here). Load returns, in turn:
// an object the host registered under the path (EngineHost.RegisterResource; for a Component type, that
// component of the registered GameObject), a TextAsset read from the output folder's Resources/<path>.<any
// extension>, or for art types (Sprite, Texture2D, AudioClip, ...: Objects with a public parameterless
// constructor that are not GameObject/Component) a blank placeholder named after the path; otherwise null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        private string _text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _text = text ?? string.Empty;
            _bytes = Encoding.UTF8.GetBytes(_text);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        public string text => _text ??= DecodeText(_bytes);

        public byte[] bytes => _bytes;

        private static string DecodeText(byte[] data)
        {
            // Strip a UTF-8 byte order mark as the engine does.
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
                return Encoding.UTF8.GetString(data, 3, data.Length - 3);
            return Encoding.UTF8.GetString(data);
        }

        public override string ToString() => text;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>(StringComparer.Ordinal);
        private static readonly Dictionary<(string, Type), Object> Placeholders = new Dictionary<(string, Type), Object>();

        internal static void Register(string path, Object asset) { Registered[Normalize(path)] = asset; }

        internal static void Clear()
        {
            Registered.Clear();
            Placeholders.Clear();
        }

        private static string Normalize(string path) => (path ?? string.Empty).Replace('\\', '/').Trim('/');

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            Type type = systemTypeInstance ?? typeof(Object);

            if (Registered.TryGetValue(key, out Object registered) && registered)
            {
                if (type.IsInstanceOfType(registered)) return registered;
                GameObject go = registered as GameObject ?? (registered as Component)?.gameObject;
                if (go != null)
                {
                    if (type == typeof(GameObject)) return go;
                    if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                }
            }

            // Any file whose name without extension matches, except .meta, is read from disk at
            // call time in this stub; Unity loads only assets imported as text assets into the
            // build.
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadTextAsset(key);
                if (text != null) return text;
            }

            // For art types, a path with nothing registered or on disk gives a blank placeholder
            // named after the file, cached per path and type so later calls return the same
            // object; Unity returns null when no asset exists at the path.
            if (type != typeof(Object) && IsPlaceholderType(type))
            {
                if (!Placeholders.TryGetValue((key, type), out Object placeholder))
                {
                    placeholder = (Object)Activator.CreateInstance(type);
                    placeholder.name = Path.GetFileName(key);
                    Placeholders[(key, type)] = placeholder;
                }
                return placeholder;
            }
            return null;
        }

        private static bool IsPlaceholderType(Type type) =>
            typeof(Object).IsAssignableFrom(type)
            && !type.IsAbstract
            && !typeof(GameObject).IsAssignableFrom(type)
            && !typeof(Component).IsAssignableFrom(type)
            && type != typeof(TextAsset)
            && type.GetConstructor(Type.EmptyTypes) != null;

        private static string ResourcesFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

        private static TextAsset LoadTextAsset(string key)
        {
            string full = Path.Combine(ResourcesFolder, key);
            string folder = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return null;
            string match = Directory.GetFiles(folder)
                .Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
            if (match == null) return null;
            return new TextAsset(File.ReadAllBytes(match)) { name = name };
        }
    }
}
