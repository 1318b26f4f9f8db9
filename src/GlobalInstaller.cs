/*
 * Zenject installer that registers app-wide services: cheat panel, sounds, ads, store, load
 * screen, popups, game cycle and data, analytics and push notifications. Prefab-backed services
 * are instantiated from the serialized prefabs. NonLazy bindings are created when the container is
 * built, not on first injection.
 */
using Advertisment;
using Advertisment.Mediation;
using Advertisment.Mediation.Crosspromo;
using Analytics;
using Common.ContentService;
using InAppPurchasing;
using Localization;
using PushNotifications;
using Zenject;
using UnityEngine;
using SoundsFramework;

public class GlobalInstaller : MonoInstaller
{
    [SerializeField]
    private GameObject _loadscreenCameraPrefab;

    [SerializeField]
    private GameObject _popupCameraPrefab;

    [SerializeField]
    private GameObject _connectionToStoreScreenPrefab;

    [SerializeField]
    private GameObject _nativeAdsPrefab;

    [SerializeField]
    private GameObject _appMetricaPrefab;

    public override void InstallBindings()
    {
        //Common
        Container.BindInterfacesAndSelfTo<CheatPanel>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();

        Container.Install<CommonSubmoduleInstaller>();

        Container.Install<LocalizationInstaller<GoogleSheetsLocalizationController>>();

        Container.Install<InternetConnectionInstaller<InternetConnection>>();

        SoundInstaller.Install(Container, iosIgnoreMuteButton: false);

        BindingAds();

        Container.Bind<LevelChanger>().AsSingle().NonLazy();

        // The popup and load-screen managers are components inside their camera prefabs, which are
        // spawned once and shared.
        Container.Bind<PopupManager>().FromComponentInNewPrefab(_popupCameraPrefab).AsSingle();

        Container.Install<ContentServiceInstaller>();

        InAppPurchasingInstaller.Install(Container, _connectionToStoreScreenPrefab);

        Container.Bind<LoadscreenManager>().FromComponentInNewPrefab(_loadscreenCameraPrefab).AsSingle();

        // Both get a new GameObject when the container is built, so GameData's Awake, which reads
        // every config, runs during installation.
        Container.Bind<CycleController>().FromNewComponentOnNewGameObject().AsCached().NonLazy();

        Container.Bind<GameData>().FromNewComponentOnNewGameObject().AsCached().NonLazy();

        // No parental gate: every IParentalControl request is served by WithoutParentalControl.
        Container.Bind<IParentalControl>().To<WithoutParentalControl>().AsSingle();

        Container.Bind<FeedbackController>().AsSingle();

        Container.BindInterfacesAndSelfTo<RateController>().AsSingle();

        //Analytics
        // AppMetrica is bound first, so it is started before the sender's Initialize reports.
        AppMetricaInstaller.Install(Container, _appMetricaPrefab);
        Container.BindInterfacesAndSelfTo<AnalyticsBaseEventsSender>().AsSingle();

        //PushNotification
        Container.Install<LocalPushNotificationInstaller<PushController, PushRequestChecker>>();
    }

    private void BindingAds()
    {
        // The ad controller is installed with a null argument; native ads and cross-promotion come
        // from the mediation installer using _nativeAdsPrefab.
        AdvertismentInstaller<AdvertismentController>.Install(Container, null);

        MediationInstaller<CrosspromoBaseActions>.Install(Container, _nativeAdsPrefab);
        Container.Bind<IAskForConsent>().To<AskForConsent>().AsSingle();
    }
}
