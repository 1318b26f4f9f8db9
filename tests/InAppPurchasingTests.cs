using System.Collections.Generic;
using Common.ContentService;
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
        var perDay = TestSupport.AddChild(month.gameObject, "PerDay").AddComponent<TextMeshPro>();
        TestSupport.SetField(month, "_pricePerDayLabel", perDay);
        Show(container, root);
        Assert.False(PriceObject(fullVersion).activeSelf);

        container.Resolve<InAppController>().Store.Connection();
        EngineHost.RunFrames(3);

        Assert.Equal("$1.99", PriceLabel(fullVersion).text);
        Assert.True(PriceObject(fullVersion).activeSelf);
        Assert.Equal("$3", PriceLabel(month).text);
        Assert.Contains("0.10", perDay.text);
        Assert.Contains("$1.99", PlayerPrefs.GetString("full_version_PRICES_DATA"));

        container = Restart();
        root = NewRoot("Shop");
        fullVersion = AddBuyButton<InAppPurchaseProductButton>(root, InAppProduct.FullVersion);
        Show(container, root);
        Assert.Equal("$1.99", PriceLabel(fullVersion).text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BuyingUnpaidIsRefusedAndNothingIsOwned()
    {
        EngineHost.Reset();
        var container = Boot();
        var inApp = container.Resolve<InAppController>();
        var content = container.Resolve<IContentService>();
        var events = new List<string>();
        inApp.OnPurchaseCancel += () => events.Add("cancel");
        inApp.OnPurchaseSuccesses += product => events.Add("bought " + product);
        var root = NewRoot("Shop");
        var fullVersion = AddBuyButton<InAppPurchaseProductButton>(root, InAppProduct.FullVersion);
        Show(container, root);
        inApp.Store.Connection();
        EngineHost.RunFrames(3);

        fullVersion.GetComponent<tk2dUIItem>().SimulateClick();
        Assert.True(StoreScreen(inApp).activeSelf);
        EngineHost.RunFrames(3);

        Assert.Equal(new[] { "full_version" }, UnityPurchasing.PurchaseRequests);
        Assert.Equal(new[] { "cancel" }, events);
        Assert.False(StoreScreen(inApp).activeSelf);
        Assert.False(container.Resolve<InAppDictionary>().GetProductData<NonConcumableProductData>(InAppProduct.FullVersion).IsPurchased);
        Assert.True(content.AdsEnabled);
        Assert.False(content.IsUnlockAll);
        Assert.Equal("$1.99", PriceLabel(fullVersion).text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EmulatedFullVersionTurnsAdsOffAndStaysOwnedAfterRestart()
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
        var noAds = AddBuyButton<InAppPurchaseProductButton>(root, InAppProduct.FullVersion);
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
        Assert.True(container.Resolve<InAppDictionary>().GetProductData<NonConcumableProductData>(InAppProduct.FullVersion).IsPurchased);
        Assert.False(content.AdsEnabled);
        Assert.False(watcher.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    private static DiContainer Boot()
    {
        SceneManager.LoadScene(LevelId.Logo.ToString());
        var storeScreen = TestSupport.CreatePrefab<InAppController>("ConnectionToStoreScreen");
        var screen = TestSupport.AddChild(storeScreen.gameObject, "Screen");
        screen.SetActive(false);
        TestSupport.SetField(storeScreen, "_connectionToStoreScreen", screen);
        return DelegateInstaller.CreateProjectContext(c =>
        {
            c.Install<CommonSubmoduleInstaller>();
            c.Install<LocalizationInstaller<GoogleSheetsLocalizationController>>();
            c.Install<InternetConnectionInstaller<InternetConnection>>();
            c.Install<ContentServiceInstaller>();
            InAppPurchasingInstaller.Install(c, storeScreen.gameObject);
        });
    }

    /// <summary>The app closes and starts again: objects and services go, the prefs stay.</summary>
    private static DiContainer Restart()
    {
        Object.DestroyImmediate(ProjectContext.Instance.gameObject);
        EngineHost.RunFrame();
        return Boot();
    }

    private static T AddBuyButton<T>(GameObject parent, InAppProduct product) where T : InAppPurchaseProductButton
    {
        var button = TestSupport.AddChild(parent, product.ToString()).AddComponent<T>();
        var priceObject = TestSupport.AddChild(button.gameObject, "Price");
        TestSupport.SetField(button, "_productType", product);
        TestSupport.SetField(button, "_priceObj", priceObject);
        TestSupport.SetField(button, "_priceLoadingIndicator", TestSupport.AddChild(button.gameObject, "Loading"));
        TestSupport.SetField(button, "_priceTextMeshes", new List<TextMeshPro> { priceObject.AddComponent<TextMeshPro>() });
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

    private static GameObject StoreScreen(InAppController inApp) => TestSupport.GetField<GameObject>(inApp, "_connectionToStoreScreen");

    private static GameObject PriceObject(InAppPurchaseProductButton button) => TestSupport.GetField<GameObject>(button, "_priceObj");

    private static TextMeshPro PriceLabel(InAppPurchaseProductButton button) => TestSupport.GetField<List<TextMeshPro>>(button, "_priceTextMeshes")[0];
}
