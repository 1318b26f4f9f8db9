/*
 * Binds ILocalizationController to the concrete type T as one shared instance, created at install
 * time because of NonLazy.
 */
using Zenject;

namespace Localization
{
    public class LocalizationInstaller<T> : Installer<LocalizationInstaller<T>> where T : ILocalizationController
    {
        public override void InstallBindings()
        {
            Container.Bind<ILocalizationController>().To<T>().AsSingle().NonLazy();
        }
    }
}
