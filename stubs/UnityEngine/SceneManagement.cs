// Stand-in for UnityEngine.SceneManagement (Unity cannot run here) and the UnityAction delegates of
// UnityEngine.Events. A scene is a name plus the root objects created while it was active; LoadScene destroys
// the active scene's objects (not those under DontDestroyOnLoad), runs the builder the host registered for the
// name (EngineHost.RegisterScene) and raises sceneLoaded. Called during a frame it takes effect at the frame's end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);
}

namespace UnityEngine
{
    /// <summary>The engine's record of one scene (the active one, DontDestroyOnLoad, or the prefab assets).</summary>
    internal sealed class SceneData
    {
        private static int _nextHandle;

        public SceneData(string name, bool isAsset = false)
        {
            Name = name;
            IsAsset = isAsset;
            Handle = ++_nextHandle;
        }

        public readonly string Name;
        public readonly bool IsAsset;
        public readonly int Handle;
        public bool IsLoaded = true;

        public static SceneData Active = new SceneData(string.Empty);

        public static readonly SceneData DontDestroyOnLoad = new SceneData("DontDestroyOnLoad");

        /// <summary>Registered prefabs and other assets: no messages, not found, not destroyed by scene loads.</summary>
        public static readonly SceneData Assets = new SceneData("Assets", true);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData _data;

        internal Scene(SceneData data) { _data = data; }

        public string name => _data?.Name;

        public bool isLoaded => _data != null && _data.IsLoaded;

        public GameObject[] GetRootGameObjects()
        {
            SceneData data = _data;
            return data == null
                ? new GameObject[0]
                : EngineRuntime.LiveGameObjects().Where(go => go.transform.parent == null && go.SceneData == data).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a._data == b._data;

        public static bool operator !=(Scene a, Scene b) => a._data != b._data;

        public bool Equals(Scene other) => _data == other._data;

        public override bool Equals(object obj) => obj is Scene s && Equals(s);

        public override int GetHashCode() => _data?.Handle ?? 0;

        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(SceneData.Active);

        /// <summary>Loads the scene at the end of the current frame (at once outside a frame).</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineRuntime.RequestSceneLoad(sceneName, mode);

        /// <summary>Each handler runs even if another throws; exceptions are logged as the engine does.</summary>
        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            foreach (Delegate handler in sceneLoaded.GetInvocationList())
            {
                try
                {
                    ((UnityAction<Scene, LoadSceneMode>)handler)(scene, mode);
                }
                catch (Exception e)
                {
                    EngineRuntime.ReportException(e);
                }
            }
        }

        internal static void ClearHandlers() { sceneLoaded = null; }
    }
}
