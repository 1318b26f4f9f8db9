using System.Collections.Generic;
using Common.ContentService;
using Common.UniversalSprites;
using InAppPurchasing;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

public class InAppPurchasingTests
{
    [Fact]
    public void StoreConnectionShowsThePricesOnTheButtonsAndCachesThem()
    {
        EngineHost.Reset();
        UnityPurchasing.TestPrices["full_version_subscription_month"] = new ProductMetadata("$3,00", "Month", "", "USD", 3m);
        var container = Boot();
        var root = NewRoot("Shop");
        var fullVersion = AddBuyButton<InAppPurchaseProductButton>(root, InAppProduct.FullVersion);
        var month = AddBuyButton<InAppPurchaseSubscribeButton>(root, InAppProduct.FullVersionSubscription_month);
        Show(container, root);
        Assert.False(PriceObject(fullVersion).activeSelf);

        container.Resolve<InAppController>().Store.Connection();
        EngineHost.RunFrames(3);

        Assert.Equal("$1.99", PriceLabel(fullVersion).text);
        Assert.True(PriceObject(fullVersion).activeSelf);
        Assert.Equal("$3", PriceLabel(month).text);
        Assert.Contains("0.10", GameBoot.GetField<TextMeshPro>(month, "_pricePerDayLabel").text);
        Assert.Contains("$1.99", PlayerPrefs.GetString("full_version_PRICES_DATA"));

        container = Restart();
        root = NewRoot("Shop");
        fullVersion = AddBuyButton<InAppPurchaseProductButton>(root, InAppProduct.FullVersion);
        Show(container, root);
        Assert.Equal("$1.99", PriceLabel(fullVersion).text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheMainMenuShowsPricesRefusesAnUnpaidPurchaseAndOpensAndClosesTheFullVersionPopup()
    {
        var container = GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        EngineHost.RunFrame();
        var menu = GameScenes.MainMenu.Store;
        var inApp = container.Resolve<InAppController>();
        var popups = container.Resolve<PopupManager>();
        var cancels = 0;
        inApp.OnPurchaseCancel += () => cancels++;
        Assert.False(StoreScreen(inApp).activeSelf);
        Assert.Equal("$1.99", PriceLabel(menu.NoAds).text);

        Assert.True(GameBoot.Tap(menu.NoAds));
        Assert.True(StoreScreen(inApp).activeSelf);
        Assert.Contains("Google Play", StoreScreen(inApp).GetComponentInChildren<TextMeshPro>().text);
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "disable_ads" }, UnityPurchasing.PurchaseRequests);
        Assert.Equal(1, cancels);
        Assert.False(StoreScreen(inApp).activeSelf);
        Assert.True(container.Resolve<IContentService>().AdsEnabled);
        Assert.True(menu.NoAds.gameObject.activeSelf);
        Assert.True(menu.FreeVersion.gameObject.activeSelf && menu.Offer.gameObject.activeSelf);

        Assert.True(GameBoot.Tap(menu.Subscribe));
        EngineHost.RunSeconds(0.5f);
        var popup = popups.GetComponentInChildren<PopupFullVersion>();
        var offer = popup.GetComponentsInChildren<InAppPurchaseSubscribeButton>();
        Assert.Equal(3, offer.Length);
        Assert.All(offer, b => Assert.Equal("$1.99", PriceLabel(b).text));
        Assert.Equal("only $0.28 a day", GameBoot.GetField<TextMeshPro>(offer[0], "_pricePerDayLabel").text);
        EngineHost.RunSeconds(4f);
        Assert.True(GameBoot.Tap(popup.GetComponentInChildren<PopupCloseButton>()));
        EngineHost.RunSeconds(0.5f);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.True(popup == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PurchaseIsNotGrantedOfflineOrOnAReceiptThatCannotBeVerified()
    {
        EngineHost.Reset();
        var events = new List<string>();
        var container = BootConnectedShop(events, out var fullVersion);
        var inApp = container.Resolve<InAppController>();

        Application.internetReachability = NetworkReachability.NotReachable;
        fullVersion.GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunFrames(3);
        Assert.True(MNPopup.Current.IsOpen);
        Assert.Empty(UnityPurchasing.PurchaseRequests);
        Assert.False(StoreScreen(inApp).activeSelf);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UnityPurchasing.TestApproveNextPurchase();
        fullVersion.GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "full_version" }, UnityPurchasing.PurchaseRequests);
        Assert.True(UnityPurchasing.Controller.products.WithID("full_version").hasReceipt);
        Assert.Equal(new[] { "cancel" }, events);
        Assert.True(container.Resolve<IContentService>().AdsEnabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EmulationStoreIsNotUsedInAReleaseBuild()
    {
        EngineHost.Reset();
        var container = Boot();
        var inApp = container.Resolve<InAppController>();
        inApp.IsEmulationActive = true;
        var cancels = 0;
        inApp.OnPurchaseCancel += () => cancels++;
        inApp.Store.Connection();
        EngineHost.RunFrames(3);

        inApp.PurchaseProduct(InAppProduct.FullVersionSubscription_year);
        EngineHost.RunSeconds(1.5f);

        Assert.Equal(new[] { "full_version_subscription_year" }, UnityPurchasing.PurchaseRequests);
        Assert.Equal(1, cancels);
        Assert.False(container.Resolve<IContentService>().IsUnlockAll);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EmulatedDisableAdsTurnsAdsOffAndStaysOwnedAfterRestart()
    {
        EngineHost.Reset();
        var container = Boot();
        Debug.isDebugBuild = true;
        var inApp = container.Resolve<InAppController>();
        inApp.IsEmulationActive = true;
        var content = container.Resolve<IContentService>();
        var events = new List<string>();
        content.OnAdsDisabled += () => events.Add("ads off");
        content.OnUnlockAll += () => events.Add("unlock all");
        var root = NewRoot("MainMenu");
        var noAds = AddBuyButton<InAppPurchaseProductButton>(root, InAppProduct.DisableAds);
        noAds.gameObject.AddComponent<ButtonNoAdsWatcher>();
        Show(container, root);

        noAds.GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunFrame();
        Assert.True(StoreScreen(inApp).activeSelf);
        EngineHost.RunSeconds(1.1f);

        Assert.False(StoreScreen(inApp).activeSelf);
        Assert.Equal(new[] { "ads off" }, events);
        Assert.False(content.AdsEnabled);
        Assert.False(content.IsUnlockAll);
        Assert.False(noAds.gameObject.activeSelf);
        Assert.Empty(UnityPurchasing.PurchaseRequests);

        container = Restart();
        content = container.Resolve<IContentService>();
        root = NewRoot("MainMenu");
        var watcher = TestSupport.AddChild(root, "NoAds").AddComponent<ButtonNoAdsWatcher>();
        Show(container, root);
        Assert.True(container.Resolve<InAppDictionary>().GetProductData<NonConcumableProductData>(InAppProduct.DisableAds).IsPurchased);
        Assert.False(content.AdsEnabled);
        Assert.False(watcher.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EmulatedSubscriptionUnlocksAllClosesThePopupAndEndsWithItsPeriod()
    {
        EngineHost.Reset();
        var container = Boot(true);
        Debug.isDebugBuild = true;
        container.Resolve<InAppController>().IsEmulationActive = true;
        var content = container.Resolve<IContentService>();
        var events = new List<string>();
        content.OnUnlockAll += () => events.Add("unlock all");
        content.OnAdsDisabled += () => events.Add("ads off");
        var root = NewRoot("MainMenu");
        var freeOnly = TestSupport.AddChild(root, "FreeOnly").AddComponent<FreeVersionElement>();
        var hiddenOnSubscription = TestSupport.AddChild(root, "Offer").AddComponent<DisabledOnSubscription>();
        var subscribe = AddSubscribeButton(root);
        var popupManager = ShowScene(container, root);

        subscribe.GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunSeconds(0.5f);
        var popup = popupManager.GetComponentInChildren<PopupFullVersion>();
        var month = popup.GetComponentsInChildren<InAppPurchaseSubscribeButton>(true)[1];
        month.GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunSeconds(1.5f);

        Assert.Equal(new[] { "unlock all", "ads off" }, events);
        Assert.True(content.IsUnlockAll);
        Assert.False(content.AdsEnabled);
        Assert.False(popupManager.IsAnyPopupsOpened);
        Assert.True(popup == null);
        Assert.False(freeOnly.gameObject.activeSelf);
        Assert.False(hiddenOnSubscription.gameObject.activeSelf);
        Assert.False(subscribe.gameObject.activeSelf);

        Assert.True(Restart().Resolve<IContentService>().IsUnlockAll);
        container = Restart();
        TimeServerAnswers(container, System.DateTime.UtcNow.AddMinutes(6));
        Assert.False(container.Resolve<IContentService>().IsUnlockAll);
        Assert.True(container.Resolve<IContentService>().AdsEnabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    private static DiContainer Boot(bool popups = false)
    {
        SceneManager.LoadScene(LevelId.Logo.ToString());
        var storeScreen = TestSupport.CreatePrefab<InAppController>("ConnectionToStoreScreen");
        var screen = TestSupport.AddChild(storeScreen.gameObject, "Screen");
        screen.SetActive(false);
        GameBoot.SetField(storeScreen, "_connectionToStoreScreen", screen);
        return DelegateInstaller.CreateProjectContext(c =>
        {
            c.Install<CommonSubmoduleInstaller>();
            c.Install<LocalizationInstaller<GoogleSheetsLocalizationController>>();
            c.Install<InternetConnectionInstaller<InternetConnection>>();
            c.Install<ContentServiceInstaller>();
            InAppPurchasingInstaller.Install(c, storeScreen.gameObject);
            if (popups)
            {
                c.Bind<LevelChanger>().AsSingle().NonLazy();
                c.Bind<PopupManager>().FromComponentInNewPrefab(Prefabs.Create<PopupManager>("PopupCamera").gameObject).AsSingle();
                StoreAndAds.RegisterFullVersionPopup();
            }
        });
    }

    /// <summary>A shop with the FullVersion button, connected to the store; the purchase events go to the list.</summary>
    private static DiContainer BootConnectedShop(List<string> events, out InAppPurchaseProductButton fullVersion)
    {
        var container = Boot();
        var inApp = container.Resolve<InAppController>();
        inApp.OnPurchaseCancel += () => events.Add("cancel");
        inApp.OnPurchaseSuccesses += product => events.Add("bought " + product);
        var root = NewRoot("Shop");
        fullVersion = AddBuyButton<InAppPurchaseProductButton>(root, InAppProduct.FullVersion);
        Show(container, root);
        inApp.Store.Connection();
        EngineHost.RunFrames(3);
        return container;
    }

    /// <summary>The app closes and starts again: objects and services go, the prefs stay.</summary>
    private static DiContainer Restart()
    {
        Object.DestroyImmediate(ProjectContext.Instance.gameObject);
        EngineHost.RunFrame();
        return Boot();
    }

    private static ButtonSubscribe AddSubscribeButton(GameObject parent)
    {
        var button = TestSupport.AddChild(parent, "Subscribe").AddComponent<ButtonSubscribe>();
        GameBoot.SetField(button, "_popupId", PopupId.FullVersion);
        foreach (var icon in new[] { "_iconRays", "_iconShine", "_iconScrew" })
            GameBoot.SetField(button, icon, TestSupport.AddChild(button.gameObject, icon).transform);
        return button;
    }

    /// <summary>A scene whose context runs the popup installer and injects the scene's root.</summary>
    private static PopupManager ShowScene(DiContainer container, GameObject root)
    {
        var context = new GameObject("SceneContext").AddComponent<SceneContext>();
        context.Installers.Add(context.gameObject.AddComponent<CommonPopupInstaller>());
        context.Run();
        EngineHost.RunFrame();
        return container.Resolve<PopupManager>();
    }

    /// <summary>The time server's answer as TimeService keeps it (there is no network here to ask it).</summary>
    private static void TimeServerAnswers(DiContainer container, System.DateTime utcNow)
    {
        var timeService = container.Resolve<TimeService>();
        GameBoot.SetField(timeService, "cachedRequestTime", utcNow);
        GameBoot.SetField(timeService, "cachedTimeSinceStartup", Time.realtimeSinceStartup);
        GameBoot.SetField(timeService, "timeRequestCompleted", true);
    }

    private static T AddBuyButton<T>(GameObject parent, InAppProduct product) where T : InAppPurchaseProductButton
    {
        var button = TestSupport.AddChild(parent, product.ToString()).AddComponent<T>();
        var priceObject = TestSupport.AddChild(button.gameObject, "Price");
        GameBoot.SetField(button, "_productType", product);
        GameBoot.SetField(button, "_priceObj", priceObject);
        GameBoot.SetField(button, "_priceLoadingIndicator", TestSupport.AddChild(button.gameObject, "Loading"));
        GameBoot.SetField(button, "_priceTextMeshes", new List<TextMeshPro> { priceObject.AddComponent<TextMeshPro>() });
        if (button is InAppPurchaseSubscribeButton)
            GameBoot.SetField(button, "_pricePerDayLabel", TestSupport.AddChild(button.gameObject, "PerDay").AddComponent<TextMeshPro>());
        return button;
    }

    /// <summary>A scene root built inactive, as the scene context finds it, so nothing wakes before injection.</summary>
    private static GameObject NewRoot(string name)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    private static void Show(DiContainer container, GameObject root)
    {
        container.InjectGameObject(root);
        root.SetActive(true);
        EngineHost.RunFrame();
    }

    private static GameObject StoreScreen(InAppController inApp) => GameBoot.GetField<GameObject>(inApp, "_connectionToStoreScreen");

    private static GameObject PriceObject(InAppPurchaseProductButton button) => GameBoot.GetField<GameObject>(button, "_priceObj");

    private static TextMeshPro PriceLabel(InAppPurchaseProductButton button) => GameBoot.GetField<List<TextMeshPro>>(button, "_priceTextMeshes")[0];
}
