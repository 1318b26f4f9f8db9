// Stand-in for Zenject's ProjectContext (the real library cannot run here). The host creates it
// around a MonoInstaller (GlobalInstaller) on a GameObject it built: the root container lives
// across scenes until EngineHost.Resetting, which disposes it.
using System;
using UnityEngine;

namespace Zenject
{
    public class ProjectContext : MonoBehaviour
    {
        private static bool _resetHooked;

        private DiContainer _container;

        public static ProjectContext Instance { get; private set; }

        public static bool HasInstance => Instance != null;

        public DiContainer Container => _container;

        /// <summary>
        /// Makes the root container around the installer: its GameObject (made active, marked
        /// DontDestroyOnLoad) becomes the parent of the objects the bindings create; then runs
        /// InstallBindings, creates the NonLazy and lifecycle bindings, calls IInitializable.Initialize
        /// and starts ITickable.Tick on EngineHost.Tick.
        /// </summary>
        public static ProjectContext Create(MonoInstaller installer)
        {
            if (installer == null)
            {
                throw new ArgumentNullException(nameof(installer));
            }

            if (Instance != null)
            {
                throw new ZenjectException("A ProjectContext already exists; reset the engine (EngineHost.Resetting) before creating another");
            }

            if (!_resetHooked)
            {
                _resetHooked = true;
                EngineHost.Resetting += OnEngineResetting;
            }

            var gameObject = installer.gameObject;
            if (gameObject.transform.parent != null)
            {
                gameObject.transform.SetParent(null, false);
            }

            DontDestroyOnLoad(gameObject);
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            var context = gameObject.AddComponent<ProjectContext>();
            var container = new DiContainer { DefaultParent = gameObject.transform };
            context._container = container;
            Instance = context;

            installer.SetContainer(container);
            container.Inject(installer);
            installer.InstallBindings();

            container.ResolveRoots();
            container.InitializeAll();
            container.StartTicking();
            return context;
        }

        private static void OnEngineResetting()
        {
            var context = Instance;
            Instance = null;
            context?._container?.DisposeAll(false);
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(Instance, this))
            {
                Instance = null;
            }

            _container?.DisposeAll(true);
        }
    }
}
