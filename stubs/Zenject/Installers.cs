// Stand-in for Zenject's installer base classes (the real library cannot run here). InstallerBase
// gets its Container by injection (DiContainer.Install<T> / Instantiate<T>); MonoInstaller is a
// component whose Container the project or scene context sets before calling InstallBindings.
using UnityEngine;

namespace Zenject
{
    public abstract class InstallerBase
    {
        [Inject]
        private readonly DiContainer _container;

        protected DiContainer Container => _container;

        public abstract void InstallBindings();
    }

    public abstract class Installer<TDerived> : InstallerBase
        where TDerived : Installer<TDerived>
    {
        /// <summary>Creates the installer in the container and runs its bindings.</summary>
        public static void Install(DiContainer container)
        {
            container.Instantiate<TDerived>().InstallBindings();
        }
    }

    public class MonoInstallerBase : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        /// <summary>Called by ProjectContext / SceneContext before InstallBindings.</summary>
        internal void SetContainer(DiContainer container)
        {
            Container = container;
        }

        public virtual void InstallBindings()
        {
        }
    }

    public class MonoInstaller : MonoInstallerBase
    {
    }
}
