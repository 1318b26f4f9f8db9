// Stand-in for UnityEngine.Application (Unity cannot run here): the app as a phone would report it (Android,
// not the editor), persistentDataPath under the system temp folder, and OpenURL/Quit recorded in EngineHost.OpenedUrls and
// EngineHost.QuitCalled for the host to read. The host may set platform, version, identifier and reachability;
// EngineHost.Reset restores them and empties the data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        private static string _persistentDataPath;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static bool isEditor => false;

        public static bool isPlaying => true;

        public static string version { get; set; } = "1.0";

        public static string identifier { get; set; } = "com.example.game";

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>ReachableViaLocalAreaNetwork unless the host sets it.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>A per-process folder under the system temp folder; it exists.</summary>
        public static string persistentDataPath => _persistentDataPath ??= MakeFolder("persistent");

        private static string MakeFolder(string kind)
        {
            string path = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId, kind);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Recorded in EngineHost.OpenedUrls; nothing is opened.</summary>
        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
        }

        /// <summary>Recorded in EngineHost.QuitCalled; the process keeps running.</summary>
        public static void Quit()
        {
            EngineHost.QuitCalled = true;
        }

        internal static void ResetSettings()
        {
            platform = RuntimePlatform.Android;
            version = "1.0";
            identifier = "com.example.game";
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            ClearFolder(_persistentDataPath);
        }

        /// <summary>Like a fresh install: the files a previous run saved are gone.</summary>
        private static void ClearFolder(string path)
        {
            if (path == null || !Directory.Exists(path)) return;
            foreach (string file in Directory.GetFiles(path)) File.Delete(file);
            foreach (string dir in Directory.GetDirectories(path)) Directory.Delete(dir, true);
        }
    }
}
