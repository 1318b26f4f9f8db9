// Stand-in for Zenject's SceneContext (the real library cannot run here). The host adds it to a
// GameObject of the scene, fills Installers and calls Run(): a child container of the project
// container runs the installers and injects the scene's MonoBehaviours before they wake up. It
// is disposed when its GameObject is destroyed (the scene unloads) or the engine resets.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public class SceneContext : MonoBehaviour
    {
        private static readonly List<SceneContext> Live = new List<SceneContext>();
        private static bool _resetHooked;

        private DiContainer _container;

        /// <summary>The scene's MonoInstallers (GarageInstaller, CommonPopupInstaller, BackButtonInstaller...), run in order.</summary>
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container => _container;

        public bool HasRun => _container != null;

        /// <summary>
        /// 1. makes a child container of ProjectContext.Instance.Container (a root one if there is no project context);
        /// 2. runs each installer's InstallBindings;
        /// 3. injects every MonoBehaviour of every root GameObject of the active scene (inactive ones included,
        ///    children before parents; the installers and this context excepted);
        /// 4. creates the NonLazy and lifecycle bindings;
        /// 5. activates the root GameObjects that were inactive when Run started, so their Awake/OnEnable run
        ///    after injection (Start follows on the next frame);
        /// 6. calls IInitializable.Initialize and starts ITickable.Tick.
        /// </summary>
        public void Run()
        {
            if (_container != null)
            {
                throw new ZenjectException("SceneContext.Run was already called");
            }

            if (!_resetHooked)
            {
                _resetHooked = true;
                EngineHost.Resetting += OnEngineResetting;
            }

            var parent = ProjectContext.HasInstance ? ProjectContext.Instance.Container : null;
            _container = new DiContainer(parent);
            Live.Add(this);

            foreach (var installer in Installers.Where(i => i != null))
            {
                installer.SetContainer(_container);
                _container.Inject(installer);
                installer.InstallBindings();
            }

            var roots = SceneManager.GetActiveScene().GetRootGameObjects();
            var inactiveRoots = roots.Where(r => !r.activeSelf).ToList();
            foreach (var root in roots)
            {
                foreach (var behaviour in DiContainer.GetInjectableMonoBehaviours(root))
                {
                    if (behaviour is MonoInstallerBase || behaviour is SceneContext || behaviour is ProjectContext)
                    {
                        continue;
                    }

                    _container.Inject(behaviour);
                }
            }

            _container.ResolveRoots();

            foreach (var root in inactiveRoots)
            {
                if (root != null)
                {
                    root.SetActive(true);
                }
            }

            _container.InitializeAll();
            _container.StartTicking();
        }

        private static void OnEngineResetting()
        {
            foreach (var context in Live.ToList())
            {
                context.Teardown(false);
            }
        }

        private void Teardown(bool recordExceptions)
        {
            Live.Remove(this);
            _container?.DisposeAll(recordExceptions);
        }

        private void OnDestroy()
        {
            Teardown(true);
        }
    }
}
