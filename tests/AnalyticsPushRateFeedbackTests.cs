using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Assets.SimpleAndroidNotifications;
using Common.ContentService;
using Common.UniversalSprites;
using InAppPurchasing;
using Localization;
using PushNotifications;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

public class AnalyticsPushRateFeedbackTests
{
    [Fact]
    public void WithAnAgeOver12AppMetricaStartsAndTheAppEventsAreReported()
    {
        EngineHost.Reset();
        PlayerPrefs.SetInt("USER_AGE", 20);
        EngineHost.FrameStep = 1f;
        var container = CreateAnalytics();
        EngineHost.RunFrames(2);
        Assert.Equal("YOUR_APPMETRICA_API_KEY", AppMetrica.Activation.ApiKey);
        Assert.Equal(new[] { "first_launch" }, Reported());

        EngineHost.RunSeconds(31 * 60);
        Assert.Equal(Enumerable.Repeat("10_SST", 186), Reported().Skip(1));

        EngineHost.FrameStep = 1f / 30f;
        var ads = container.Resolve<AdvertismentController>();
        for (int i = 0; i < 10; i++)
        {
            Assert.True(EngineHost.RunUntil(() => ads.IsAvailable(Advertisment.AdType.Rewarded), 200));
            ads.Show(Advertisment.AdType.Rewarded, "friend");
            EngineHost.RunFrames(3);
        }

        var inApps = container.Resolve<InAppController>();
        Debug.isDebugBuild = true;
        inApps.IsEmulationActive = true;
        inApps.PurchaseProduct(InAppProduct.DisableAds);
        EngineHost.RunSeconds(1.5f);
        Assert.Equal("successful_purchase", Reported().Last());

        // The cycle's actions are played in their own scenes; here the counts and states are set.
        var cycle = container.Resolve<CycleController>();
        PlayerPrefs.SetInt("CompletedCycleCount", 5);
        cycle.PlayNextAction();
        PlayerPrefs.SetInt("CompletedCycleCount", 2);
        foreach (var action in cycle.GameCycle.Values) action.State = ActionState.Finished;
        cycle.PlayNextAction();
        Assert.Equal(new[] { "view_5_rewards", "view_10_rewards", "successful_purchase", "start_6lvl", "finish_3lvl" },
            Reported().Where(e => e != "10_SST").Skip(1));

        Relaunch();
        Relaunch();
        Assert.Equal(new[] { "lifetime_15min", "lifetime_30min" }, Reported().Where(e => e.StartsWith("l")).ToArray());
        Assert.Single(Reported(), "first_launch");
        Assert.All(AppMetrica.ReportedEvents, e => Assert.True(e.Activated));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WithAnAgeOf12OrUnderNothingIsSent()
    {
        EngineHost.Reset();
        PlayerPrefs.SetInt("USER_AGE", 12);
        CreateAnalytics();
        EngineHost.RunSeconds(30);
        Assert.Null(AppMetrica.Activation);
        Assert.Empty(AppMetrica.ReportedEvents);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WithNoStoredAgeAppMetricaWaitsForTheAgeTheUserGives()
    {
        EngineHost.Reset();
        var container = CreateAnalytics();
        EngineHost.RunSeconds(11);
        Assert.Null(AppMetrica.Activation);
        Assert.Empty(AppMetrica.ReportedEvents);

        container.Resolve<COPPA>().SetAge(30);
        Assert.NotNull(AppMetrica.Activation);
        EngineHost.RunSeconds(11);
        Assert.Equal(new[] { "10_SST" }, Reported());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PausingTheAppSchedulesTheRemindersAtTheirDaysAndResumingCancelsThem()
    {
        EngineHost.Reset();
        var container = DelegateInstaller.CreateProjectContext(c =>
        {
            c.Install<LocalizationInstaller<GoogleSheetsLocalizationController>>();
            c.Install<LocalPushNotificationInstaller<PushController, PushRequestChecker>>();
        });
        var localization = container.Resolve<ILocalizationController>();
        EngineHost.RunFrames(2);

        var pausedAt = DateTime.Now;
        EngineHost.SetApplicationPause(true);

        var scheduled = NotificationManager.Scheduled;
        var days = new[] { 1, 3, 7, 14, 21 };
        Assert.Equal(days, scheduled.Select(n => (int)Math.Round((n.FireTime - pausedAt).TotalDays)));
        for (int i = 0; i < days.Length; i++)
        {
            Assert.Equal(localization.GetText("Common.AppName"), scheduled[i].Title);
            var key = $"Service.Push.Day{days[i]:00}_var";
            Assert.Contains(scheduled[i].Message, new[] { localization.GetText(key + 1), localization.GetText(key + 2) });
            Assert.False(string.IsNullOrEmpty(scheduled[i].Message));
        }

        EngineHost.SetApplicationPause(false);
        Assert.Empty(NotificationManager.Scheduled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RateButtonAndPopupRateSendGoodRatingsToTheStoreAndLowOnesToTheFeedbackPage()
    {
        EngineHost.Reset();
        var container = CreateServices();
        var rateController = container.Resolve<RateController>();
        var popupManager = container.Resolve<PopupManager>();
        FixingAssets.RegisterPopups();
        var rateButton = StartScene(typeof(RateButton)).GetComponentInChildren<RateButton>();
        var storePage = "https://play.google.com/store/apps/details?id=" + Application.identifier;

        Assert.True(rateController.IsVotingAvailibale.Value);
        Click(rateButton);
        Assert.Equal(new[] { storePage }, EngineHost.OpenedUrls);
        Assert.False(rateController.IsVotingAvailibale.Value);

        var popup = ShowPopup<PopupRate>(popupManager, PopupId.Rate);
        Click(Smile(popup, 4));
        EngineHost.RunSeconds(0.5f);
        Assert.False(popupManager.IsAnyPopupsOpened);
        Assert.True(popup == null);
        Assert.Equal(new[] { storePage, storePage }, EngineHost.OpenedUrls);

        popup = ShowPopup<PopupRate>(popupManager, PopupId.Rate);
        Click(Smile(popup, 3));
        EngineHost.RunSeconds(0.5f);
        Assert.False(GameBoot.GetField<GameObject>(popup, "_pageRate").activeSelf);
        Assert.True(GameBoot.GetField<GameObject>(popup, "_pageFeedBack").activeSelf);
        Assert.True(popupManager.IsAnyPopupsOpened);
        Assert.Equal(2, EngineHost.OpenedUrls.Count);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PopupRateCloseButtonAsksThroughTheSystemDialogAndYesCloses()
    {
        EngineHost.Reset();
        var container = CreateServices();
        var popupManager = container.Resolve<PopupManager>();
        FixingAssets.RegisterPopups();
        StartScene(typeof(RateButton));
        var popup = ShowPopup<PopupRate>(popupManager, PopupId.Rate);

        Click(popup.transform.Find("CloseButton"));
        Assert.Equal("Close without rating the game?", MNPopup.Current.Message);
        MNPopup.Current.Pick("No");
        EngineHost.RunSeconds(0.5f);
        Assert.True(popupManager.IsAnyPopupsOpened);

        Click(popup.transform.Find("CloseButton"));
        MNPopup.Current.Pick("Yes");
        EngineHost.RunSeconds(0.5f);
        Assert.False(popupManager.IsAnyPopupsOpened);
        Assert.Empty(EngineHost.OpenedUrls);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FeedbackButtonsOnlineOpenASupportMailFromFeedbackController()
    {
        EngineHost.Reset();
        var container = CreateServices();
        var feedback = container.Resolve<FeedbackController>();
        var popupManager = container.Resolve<PopupManager>();
        FixingAssets.RegisterPopups();
        var button = StartScene(typeof(BaseFeedbackButon)).GetComponentInChildren<BaseFeedbackButon>();

        Click(button);
        var subject = feedback.GetFeedbackSubject();
        Assert.Equal("Helicopter Workshop feedback, v1.0 (" + BuildVersionHolder.GetVersion() + ")", subject);
        Assert.Contains("Platform: Android", feedback.GetFeedbackBody());
        Assert.Equal(new[] { Mail(subject, feedback.GetFeedbackBody()) }, EngineHost.OpenedUrls);

        var popup = ShowPopup<PopupRate>(popupManager, PopupId.Rate);
        Click(Smile(popup, 2));
        popup.GetComponentsInChildren<TextMeshPro>().Single(t => t.name == "Letter").text = "The rotor & tail\nfall off";
        Click(popup.GetComponentInChildren<FeedBackButton>());
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(Mail(subject, "The rotor & tail\nfall off"), EngineHost.OpenedUrls.Last());
        Assert.False(popupManager.IsAnyPopupsOpened);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FeedbackButtonsOfflineShowTheLostInternetMessageOrTheCustomPopup()
    {
        EngineHost.Reset();
        var container = CreateServices();
        var popupManager = container.Resolve<PopupManager>();
        FixingAssets.RegisterPopups();
        var scene = StartScene(typeof(BaseFeedbackButon), typeof(CustomPopupFeedbackButton));
        var customButton = scene.GetComponentInChildren<CustomPopupFeedbackButton>();
        GameBoot.SetField(customButton, "_customLostInternetPopupId", PopupId.Rate);
        Application.internetReachability = NetworkReachability.NotReachable;

        Click(scene.transform.Find("BaseFeedbackButon"));
        Assert.Equal("The page needs an internet connection. Connect and try again.", MNPopup.Current.Message);
        MNPopup.Current.Pick("OK");

        Click(customButton);
        EngineHost.RunSeconds(0.5f);
        Assert.Null(MNPopup.Current);
        Assert.Equal(PopupId.Rate, popupManager.LastPopupId);
        Assert.True(popupManager.IsAnyPopupsOpened);
        Assert.Empty(EngineHost.OpenedUrls);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ------------------------------------------------------------ helpers

    private static List<string> Reported() => AppMetrica.ReportedEvents.Select(e => e.Name).ToList();

    /// <summary>The project context with the bindings GlobalInstaller makes for analytics and the events it reports.</summary>
    private static DiContainer CreateAnalytics()
    {
        var appMetrica = TestSupport.CreatePrefab<AppMetrica>("AppMetrica").gameObject;
        var nativeAds = TestSupport.CreatePrefab<Advertisment.Mediation.Adapters.MediationNativeAdsView>("NativeAds");
        GameBoot.SetField(nativeAds, "_canvasScaler", nativeAds.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>());
        GameBoot.SetField(nativeAds, "_bannersRoot", TestSupport.AddChild(nativeAds.gameObject, "Banners").transform);
        GameBoot.SetField(nativeAds, "_interstitialsRoot", TestSupport.AddChild(nativeAds.gameObject, "Interstitials").transform);
        var testSuite = TestSupport.CreatePrefab<Advertisment.Mediation.TestSuite.MediationTestSuiteController>("TestSuite");
        var log = TestSupport.AddChild(testSuite.gameObject, "Log").AddComponent<Advertisment.Mediation.TestSuite.MediationTestSuiteLogPanel>();
        GameBoot.SetField(log, "_logLabel", log.gameObject.AddComponent<TextMeshProUGUI>());
        GameBoot.SetField(log, "_logLabelRectTransform", log.gameObject.AddComponent<RectTransform>());
        GameBoot.SetField(testSuite, "_logPanel", log);
        GameBoot.SetField(testSuite, "_cacheTimeLabel", testSuite.gameObject.AddComponent<TextMeshProUGUI>());
        testSuite.gameObject.SetActive(false);
        EngineHost.RegisterResource("MediationTestSuiteController", testSuite.gameObject);
        return CreateServices(c =>
        {
            Advertisment.AdvertismentInstaller<AdvertismentController>.Install(c, null);
            Advertisment.Mediation.MediationInstaller<Advertisment.Mediation.Crosspromo.CrosspromoBaseActions>.Install(c, nativeAds.gameObject);
            c.BindInterfacesAndSelfTo<CheatPanel>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            c.Bind<CycleController>().FromNewComponentOnNewGameObject().AsCached().NonLazy();
            AppMetricaInstaller.Install(c, appMetrica);
            c.BindInterfacesAndSelfTo<AnalyticsBaseEventsSender>().AsSingle();
        });
    }

    /// <summary>The app is closed and started again: the project context goes, a new one comes; prefs stay.</summary>
    private static void Relaunch()
    {
        Object.DestroyImmediate(ProjectContext.Instance.gameObject);
        CreateAnalytics();
        EngineHost.RunFrames(2);
    }

    private static string Mail(string subject, string body) =>
        $"mailto:support@studio.example?subject={Uri.EscapeDataString(subject)}&body={Uri.EscapeDataString(body)}";

    /// <summary>The project context with the bindings GlobalInstaller makes for rating and feedback.</summary>
    private static DiContainer CreateServices(Action<DiContainer> more = null)
    {
        var popupCamera = Prefabs.Create<PopupManager>("PopupCamera").gameObject;
        var storeScreen = TestSupport.CreatePrefab<InAppController>("ConnectionToStoreScreen");
        GameBoot.SetField(storeScreen, "_connectionToStoreScreen", TestSupport.AddChild(storeScreen.gameObject, "Screen"));
        SceneManager.LoadScene(LevelId.MainMenu.ToString());
        return DelegateInstaller.CreateProjectContext(c =>
        {
            c.Install<CommonSubmoduleInstaller>();
            c.Install<LocalizationInstaller<GoogleSheetsLocalizationController>>();
            c.Install<InternetConnectionInstaller<InternetConnection>>();
            c.Bind<LevelChanger>().AsSingle().NonLazy();
            c.Bind<PopupManager>().FromComponentInNewPrefab(popupCamera).AsSingle();
            c.Install<ContentServiceInstaller>();
            InAppPurchasingInstaller.Install(c, storeScreen.gameObject);
            c.Bind<IParentalControl>().To<WithoutParentalControl>().AsSingle();
            c.Bind<FeedbackController>().AsSingle();
            c.BindInterfacesAndSelfTo<RateController>().AsSingle();
            more?.Invoke(c);
        });
    }

    private static PopupRateSmile Smile(PopupRate popup, int power) =>
        popup.GetComponentsInChildren<PopupRateSmile>().Single(s => GameBoot.GetField<int>(s, "_power") == power);

    /// <summary>A scene whose context runs CommonPopupInstaller, holding one button of each given type.</summary>
    private static GameObject StartScene(params Type[] buttons)
    {
        var root = new GameObject("Scene");
        root.SetActive(false);
        foreach (var type in buttons)
        {
            TestSupport.AddChild(root, type.Name).AddComponent(type);
        }
        var contextObject = new GameObject("SceneContext");
        var context = contextObject.AddComponent<SceneContext>();
        context.Installers.Add(contextObject.AddComponent<CommonPopupInstaller>());
        context.Run();
        EngineHost.RunFrames(2);
        return root;
    }

    private static void Click(Component button) => button.GetComponent<tk2dUIItem>().SimulateClick();

    private static T ShowPopup<T>(PopupManager popupManager, PopupId id) where T : AbstractPopupScreen
    {
        popupManager.ShowPopup(id);
        EngineHost.RunSeconds(0.5f);
        return popupManager.GetComponentInChildren<T>();
    }
}
