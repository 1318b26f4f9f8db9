/*
 * Registers the advertising services in a Zenject container. T is bound as AdvertismentController
 * together with its init and dispose interfaces on a new GameObject, and the banner controller
 * gets its own GameObject. The sound switcher is a plain singleton, and all of them are created
 * eagerly.
 */
using Advertisment.Mediation.TestSuite;
using UnityEngine;
using Zenject;

namespace Advertisment
{
    public class AdvertismentInstaller<T> where T : AdvertismentController
    {
        public static void Install(DiContainer container, GameObject dummyAdBehaviorPrefab)
        {
            container.Bind(typeof(AdvertismentController), typeof(IInitializable), typeof(System.IDisposable))
                .To<T>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            container.BindInterfacesAndSelfTo<Additional.AdvertismentBannerController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            container.BindInterfacesAndSelfTo<Additional.AdvertismentSoundSwitcher>().AsSingle().NonLazy();
        }
    }
}
