// Stand-in only (no Unity counterpart): the host's controls over the engine stand-in. Unity cannot run here,
// so the host (example program, tests) runs simulated frames with a fixed step, registers the prefabs and
// scenes that Unity would load from assets, and resets everything between tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Simulated seconds per frame.</summary>
        public static float FrameStep { get; set; } = 1f / 30f;

        /// <summary>Raised each frame right after the FixedUpdate messages (physics stand-in).</summary>
        public static event Action FixedTick;

        /// <summary>Raised each frame right after the Update messages and the coroutine/Invoke steps.</summary>
        public static event Action Tick;

        /// <summary>Raised each frame right after the LateUpdate messages.</summary>
        public static event Action LateTick;

        /// <summary>Raised by <see cref="Reset"/> (after the engine's own state is cleared).</summary>
        public static event Action Resetting;

        /// <summary>URLs passed to Application.OpenURL.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitCalled { get; set; }

        /// <summary>Exceptions thrown by messages, coroutines and Invoke calls (logged, as the engine does).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        /// <summary>
        /// Runs one frame: advance time; Start for new behaviours; FixedUpdate, FixedTick; Update; coroutine
        /// and Invoke steps; Tick; LateUpdate; LateTick (the GUI stand-in sends OnGUI there); WaitForEndOfFrame
        /// coroutines; a pending scene load; pending destroys.
        /// </summary>
        public static void RunFrame() => EngineRuntime.RunFrame(FixedTick, Tick, LateTick);

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs as many frames as the simulated seconds need (at least one).</summary>
        public static void RunSeconds(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
            RunFrames(frames);
        }

        /// <summary>Runs frames until the condition holds; returns whether it did within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            if (condition()) return true;
            for (int i = 0; i < maxFrames; i++)
            {
                RunFrame();
                if (condition()) return true;
            }
            return false;
        }

        /// <summary>
        /// Destroys every object (DontDestroyOnLoad and prefabs too) without messages, stops coroutines and
        /// Invokes, clears PlayerPrefs, registered resources and scenes, sceneLoaded handlers, the URL/quit
        /// records and logged exceptions; time and frame count go to 0, timeScale to 1, FrameStep to 1/30,
        /// isDebugBuild to false, Application settings to defaults, the active scene to an empty one.
        /// Then raises <see cref="Resetting"/>. With keepPrefs the PlayerPrefs stay, as when the app is closed
        /// and started again.
        /// </summary>
        public static void Reset(bool keepPrefs = false)
        {
            EngineRuntime.Reset();
            if (!keepPrefs) PlayerPrefs.DeleteAll();
            Resources.Clear();
            SceneManager.ClearHandlers();
            OpenedUrls.Clear();
            QuitCalled = false;
            Exceptions.Clear();
            FrameStep = 1f / 30f;
            Time.ResetScale();
            Debug.isDebugBuild = false;
            Application.ResetSettings();
            Resetting?.Invoke();
        }

        /// <summary>
        /// Resources.Load(path) returns this asset. A GameObject (or a component's GameObject) becomes a prefab
        /// asset: it leaves the scene, gets no more messages and survives scene loads.
        /// </summary>
        public static void RegisterResource(string path, Object asset)
        {
            GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null) MakePrefab(go);
            Resources.Register(path, asset);
        }

        /// <summary>SceneManager.LoadScene(name) runs this builder to create the scene's objects.</summary>
        public static void RegisterScene(string name, Action build) => EngineRuntime.RegisterScene(name, build);

        /// <summary>Sends OnApplicationPause(paused) to every behaviour on an active object.</summary>
        public static void SetApplicationPause(bool paused) => EngineRuntime.Broadcast("OnApplicationPause", paused);

        /// <summary>
        /// A new GameObject that is a prefab asset, like one from the project's assets: components added to it
        /// get no messages (no Awake/OnEnable/Update), it is not found by Find*, scene loads keep it, and
        /// Instantiate makes live copies of it.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name, typeof(Transform), true);
            go.SetRootSceneSilently(SceneData.Assets);
            return go;
        }

        /// <summary>Turns an existing hierarchy (its root) into a prefab asset (see <see cref="CreatePrefab"/>).</summary>
        public static void MakePrefab(GameObject go)
        {
            GameObject root = go.transform.root.gameObject;
            root.SceneData = SceneData.Assets;
        }
    }

    /// <summary>The engine's object registry, frame loop and lifecycle rules.</summary>
    internal static class EngineRuntime
    {
        private static readonly List<GameObject> GameObjects = new List<GameObject>();
        private static readonly List<(Object Target, double Due)> PendingDestroys = new List<(Object, double)>();
        private static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>(StringComparer.Ordinal);
        private static (string Name, LoadSceneMode Mode)? _pendingScene;

        public static double ScaledTime;
        public static double UnscaledTime;
        public static float DeltaTime;
        public static float UnscaledDeltaTime;
        public static int FrameCount;
        public static bool InFrame;
        public static bool InEndOfFrame;

        // ---------------------------------------------------------------- registry

        public static void Register(GameObject go) => GameObjects.Add(go);

        public static IEnumerable<GameObject> LiveGameObjects() => GameObjects.Where(go => go.IsLive).ToArray();

        public static Component CreateComponentInstance(Type type) => (Component)Activator.CreateInstance(type, true);

        public static IEnumerable<Type> RequiredComponents(Type type) =>
            type.GetCustomAttributes(typeof(RequireComponent), true)
                .Cast<RequireComponent>()
                .SelectMany(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                .Where(t => t != null);

        public static IEnumerable<Transform> Subtree(Transform root)
        {
            var result = new List<Transform>();
            Collect(root, result, false);
            return result;
        }

        private static void Collect(Transform t, List<Transform> result, bool activeOnly)
        {
            if (activeOnly && !t.gameObject.activeSelf) return;
            result.Add(t);
            foreach (Transform child in t.Children) Collect(child, result, activeOnly);
        }

        public static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return Enumerable.Empty<Component>();
            var transforms = new List<Transform>();
            Collect(go.transform, transforms, !includeInactive);
            return transforms.SelectMany(t => t.gameObject.Components)
                .Where(c => !c.IsDestroyed && type.IsInstanceOfType(c))
                .ToArray();
        }

        public static IEnumerable<Component> ComponentsInParent(GameObject go, Type type, bool includeInactive)
        {
            var result = new List<Component>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                result.AddRange(t.gameObject.Components.Where(c => !c.IsDestroyed && type.IsInstanceOfType(c)));
            }
            return result;
        }

        public static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (GameObject go in GameObjects.ToArray())
            {
                if (!go.IsLive || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.Components)
                {
                    if (c.IsDestroyed || !type.IsInstanceOfType(c)) continue;
                    result.Add(c);
                }
            }
            return result;
        }

        public static void ReportException(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---------------------------------------------------------------- lifecycle

        /// <summary>A component was added to a GameObject: Awake/OnEnable when the object runs.</summary>
        public static void ComponentAdded(Component component)
        {
            if (component is Behaviour b) RefreshBehaviour(b);
        }

        /// <summary>Brings every behaviour of the subtree in line with its object's state (Awake/OnEnable/OnDisable).</summary>
        public static void RefreshActivation(GameObject go)
        {
            if (go == null || go.IsDestroyed) return;
            foreach (Transform t in Subtree(go.transform))
            {
                foreach (Component c in t.gameObject.Components.ToArray())
                {
                    if (c is Behaviour b) RefreshBehaviour(b);
                }
            }
        }

        public static void RefreshBehaviour(Behaviour b)
        {
            if (b.IsDestroyed || b.gameObject == null) return;
            bool running = b.gameObject.IsRunning;
            if (running && !b.Awoken)
            {
                b.Awoken = true;
                MessageDispatcher.Send(b, "Awake");
                if (b.IsDestroyed) return;
                running = b.gameObject.IsRunning;
            }
            bool wanted = running && b.enabled;
            if (wanted && !b.EnabledFired)
            {
                b.EnabledFired = true;
                MessageDispatcher.Send(b, "OnEnable");
            }
            else if (!wanted && b.EnabledFired)
            {
                b.EnabledFired = false;
                MessageDispatcher.Send(b, "OnDisable");
            }
            if (!b.gameObject.IsRunning && b is MonoBehaviour mb) CoroutineScheduler.StopAll(mb);
        }

        public static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in AllBehaviours())
            {
                if (!b.IsDestroyed && b.gameObject.IsRunning) MessageDispatcher.Send(b, message, args);
            }
        }

        private static Behaviour[] AllBehaviours() =>
            GameObjects.Where(go => go.IsLive).SelectMany(go => go.Components).OfType<Behaviour>().ToArray();

        // ---------------------------------------------------------------- destroy

        public static void ScheduleDestroy(Object obj, float delay)
        {
            PendingDestroys.Add((obj, ScaledTime + Math.Max(0f, delay)));
        }

        public static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead (" + t.name + ").");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.IsDestroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.EnabledFired)
                {
                    b.EnabledFired = false;
                    MessageDispatcher.Send(b, "OnDisable");
                }
                if (b.Awoken) MessageDispatcher.Send(b, "OnDestroy");
                if (b is MonoBehaviour mb)
                {
                    CoroutineScheduler.StopAll(mb);
                    CoroutineScheduler.CancelInvoke(mb, null);
                }
            }
            c.gameObject?.Components.RemoveAll(x => ReferenceEquals(x, c));
            c.IsDestroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.IsDestroyed) return;
            Transform[] subtree = Subtree(go.transform).ToArray();
            foreach (Transform t in subtree)
            {
                foreach (Behaviour b in t.gameObject.Components.OfType<Behaviour>().ToArray())
                {
                    if (!b.EnabledFired) continue;
                    b.EnabledFired = false;
                    MessageDispatcher.Send(b, "OnDisable");
                }
            }
            foreach (Transform t in subtree)
            {
                foreach (Behaviour b in t.gameObject.Components.OfType<Behaviour>().ToArray())
                {
                    if (b.Awoken && !b.IsDestroyed) MessageDispatcher.Send(b, "OnDestroy");
                    if (b is MonoBehaviour mb)
                    {
                        CoroutineScheduler.StopAll(mb);
                        CoroutineScheduler.CancelInvoke(mb, null);
                    }
                }
            }
            go.transform.DetachSilently();
            foreach (Transform t in subtree)
            {
                foreach (Component c in t.gameObject.Components) c.IsDestroyed = true;
                t.gameObject.IsDestroyed = true;
                GameObject removed = t.gameObject;
                GameObjects.RemoveAll(x => ReferenceEquals(x, removed));
            }
        }

        private static void ProcessDestroys(bool all)
        {
            if (PendingDestroys.Count == 0) return;
            var due = PendingDestroys.Where(p => all || ScaledTime >= p.Due - 1e-6).ToList();
            PendingDestroys.RemoveAll(p => all || ScaledTime >= p.Due - 1e-6);
            foreach ((Object target, double _) in due)
            {
                if (target) DestroyNow(target);
            }
        }

        // ---------------------------------------------------------------- scenes

        public static void RegisterScene(string name, Action build)
        {
            SceneBuilders[name] = build;
        }

        public static void RequestSceneLoad(string name, LoadSceneMode mode)
        {
            if (InFrame) _pendingScene = (name, mode);
            else LoadSceneNow(name, mode);
        }

        private static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            SceneBuilders.TryGetValue(name, out Action build);
            var data = new SceneData(name);
            if (mode == LoadSceneMode.Single)
            {
                SceneData old = SceneData.Active;
                foreach (GameObject go in GameObjects.ToArray())
                {
                    if (!go.IsDestroyed && go.transform.parent == null && go.SceneData == old) DestroyGameObject(go);
                }
                old.IsLoaded = false;
                SceneData.Active = data;
                build?.Invoke();
            }
            else
            {
                SceneData previous = SceneData.Active;
                SceneData.Active = data;
                try
                {
                    build?.Invoke();
                }
                finally
                {
                    SceneData.Active = previous;
                }
            }
            SceneManager.RaiseSceneLoaded(new Scene(data), mode);
        }

        // ---------------------------------------------------------------- frame

        public static void RunFrame(Action fixedTick, Action tick, Action lateTick)
        {
            if (InFrame) throw new InvalidOperationException("EngineHost.RunFrame was called from inside a frame.");
            InFrame = true;
            try
            {
                FrameCount++;
                UnscaledDeltaTime = EngineHost.FrameStep;
                DeltaTime = EngineHost.FrameStep * Time.timeScale;
                UnscaledTime += UnscaledDeltaTime;
                ScaledTime += DeltaTime;

                foreach (Behaviour b in AllBehaviours())
                {
                    if (b.IsDestroyed || !b.EnabledFired || b.Started) continue;
                    b.Started = true;
                    MessageDispatcher.Send(b, "Start");
                }

                SendToRunning("FixedUpdate");
                fixedTick?.Invoke();

                SendToRunning("Update");
                CoroutineScheduler.StepCoroutines();
                CoroutineScheduler.StepInvokes();
                tick?.Invoke();

                SendToRunning("LateUpdate");
                lateTick?.Invoke();

                // OnGUI is sent by the GUI stand-in (GUI.cs) on LateTick.

                InEndOfFrame = true;
                CoroutineScheduler.StepEndOfFrame();
                InEndOfFrame = false;

                if (_pendingScene.HasValue)
                {
                    (string name, LoadSceneMode mode) = _pendingScene.Value;
                    _pendingScene = null;
                    LoadSceneNow(name, mode);
                }

                ProcessDestroys(false);
            }
            finally
            {
                InFrame = false;
                InEndOfFrame = false;
            }
        }

        private static void SendToRunning(string message)
        {
            foreach (Behaviour b in AllBehaviours())
            {
                if (b.IsDestroyed || !b.EnabledFired || !b.Started) continue;
                MessageDispatcher.Send(b, message);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in GameObjects)
            {
                foreach (Component c in go.Components) c.IsDestroyed = true;
                go.IsDestroyed = true;
            }
            GameObjects.Clear();
            PendingDestroys.Clear();
            CoroutineScheduler.Clear();
            SceneBuilders.Clear();
            _pendingScene = null;
            SceneData.Active = new SceneData(string.Empty);
            ScaledTime = 0;
            UnscaledTime = 0;
            DeltaTime = 0f;
            UnscaledDeltaTime = 0f;
            FrameCount = 0;
        }
    }
}
