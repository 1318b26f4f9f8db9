/*
 * Binds PushController to subclass T, created eagerly as a new component on its own GameObject.
 * Also registers request checker A as a single instance under itself and its interfaces.
 */
using Zenject;

namespace PushNotifications
{
    public class LocalPushNotificationInstaller<T, A> : Installer<LocalPushNotificationInstaller<T, A>> where T : PushController where A : IPushRequestChecker
    {
        public override void InstallBindings()
        {
            Container.Bind<PushController>().To<T>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<A>().AsSingle();
        }
    }
}
