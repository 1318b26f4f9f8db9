/*
 * Registers the mediation stack in a Zenject container: the ad behaviour, the loader and factory,
 * one adapter per network, the cross-promo services, the native ads view and the test suite. The
 * generic parameter picks which CrosspromoBaseActions class the container hands out. The native
 * ads view comes from a prefab supplied by the caller, and the test suite comes from a prefab in
 * Resources.
 */
using Advertisment.Mediation.Adapters;
using Advertisment.Mediation.Adapters.AdMob;
using Advertisment.Mediation.Adapters.AppLovin;
using Advertisment.Mediation.Adapters.Crosspromo;
using Advertisment.Mediation.Adapters.FacebookAudience;
using Advertisment.Mediation.Adapters.UnityAds;
using Advertisment.Mediation.Adapters.Yandex;
using Advertisment.Mediation.Crosspromo;
using Advertisment.Mediation.Loader;
using Advertisment.Mediation.TestSuite;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation
{
    /// <summary>
    /// T is the only project-specific part and is bound as the CrosspromoBaseActions singleton.
    /// </summary>
    public class MediationInstaller<T> where T : CrosspromoBaseActions
    {
        /// <summary>
        /// A Resources path, so the prefab must be at this name directly under a Resources folder.
        /// </summary>
        private const string MediationTestSuitePrefabPath = "MediationTestSuiteController";

        public static void Install(DiContainer container, GameObject nativeAdsPrefab)
        {
            // NonLazy creates the behaviour on its own GameObject when the container starts, not
            // when first requested. Binding its interfaces lets callers resolve it as IAdBehavior.
            container.BindInterfacesAndSelfTo<MediationAdBehavior>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            container.Bind<MediationLoader>().AsSingle();
            container.Bind<MediationFactory>().AsSingle();
            
            InstallAdapters(container);
            InstallCrosspromo(container);

            container.BindInterfacesAndSelfTo<MediationNativeAdsView>().FromComponentInNewPrefab(nativeAdsPrefab).AsSingle();

            container.BindInterfacesAndSelfTo<MediationTestSuiteController>().FromComponentInNewPrefabResource(MediationTestSuitePrefabPath).AsSingle();
        }

        /// <summary>
        /// Each adapter is a single component on its own new GameObject, shared by every zone of
        /// its network that the factory creates.
        /// </summary>
        private static void InstallAdapters(DiContainer container)
        {
            container.Bind<YandexAdapter>().FromNewComponentOnNewGameObject().AsSingle();
            container.Bind<AdMobAdapter>().FromNewComponentOnNewGameObject().AsSingle();
            container.Bind<AppLovinAdapter>().FromNewComponentOnNewGameObject().AsSingle();
            container.Bind<FacebookAudienceAdapter>().FromNewComponentOnNewGameObject().AsSingle();
            container.Bind<UnityAdsAdapter>().FromNewComponentOnNewGameObject().AsSingle();
            container.Bind<CrosspromoAdapter>().FromNewComponentOnNewGameObject().AsSingle();
        }

        private static void InstallCrosspromo(DiContainer container)
        {
            container.Bind<CrosspromoContoller>().FromNewComponentOnNewGameObject().AsSingle();
            container.Bind<CrosspromoLoadManager>().AsSingle();
            container.Bind<CrosspromoBaseActions>().To<T>().AsSingle();
        }
    }
}
