/*
 * Zenject installer that binds IInternetConnection to T as one eagerly created shared instance.
 */
using Zenject;

public class InternetConnectionInstaller<T> : Installer<InternetConnectionInstaller<T>> where T : IInternetConnection
{
    public override void InstallBindings()
    {
        Container.Bind<IInternetConnection>().To<T>().AsSingle().NonLazy();
    }
}
