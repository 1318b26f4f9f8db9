/*
 * Drives the app from a fresh boot to the main menu and checks in-app purchases end to end: prices
 * on the store buttons and their cache, purchases refused offline or without a granted product,
 * the emulation store, and how long an emulated subscription lasts. Every test goes through
 * StartToMenu, which boots the app, chooses a debug or release build and the emulation flag, and
 * plays the logo, which is when the store connects. With keepPrefs, a later boot reads the
 * PlayerPrefs saved by an earlier one, and that is how the tests check that something lasts across
 * a restart. Private fields are read by name through GameBoot.GetField, so renaming them in the
 * purchasing classes breaks these tests.
 */
using System.Collections.Generic;
using System.Linq;
using Common.ContentService;
using InAppPurchasing;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class InAppPurchasingTests
{
    /// <summary>
    /// The three boots share one PlayerPrefs store, so the price saved by the second, connected
    /// boot is the one the third, offline boot must show.
    /// </summary>
    [Fact]
    public void StoreConnectionShowsThePricesOnTheButtonsAndCachesThem()
    {
        // A debug build with the emulation store, which never connects: no price is known yet.
        StartToMenu(emulation: true);
        // The emulation store never supplies product metadata, so the price object stays hidden
        // while no price is known.
        Assert.False(PriceObject(GameScenes.MainMenu.Store.NoAds).activeSelf);

        // Started again as released: the store connects during the logo.
        StartToMenu(keepPrefs: true, afterReset: () =>
            UnityPurchasing.TestPrices["full_version_subscription_month"] = new ProductMetadata("$3,00", "Month", "", "USD", 3m));
        // The month metadata was put in afterReset, before the logo connects the store; the other
        // products keep the default test price of $1.99.
        var noAds = GameScenes.MainMenu.Store.NoAds;
        Assert.Equal("$1.99", PriceLabel(noAds).text);
        Assert.True(PriceObject(noAds).activeSelf);
        var month = OfferButton(OpenOffer(), InAppProduct.FullVersionSubscription_month);
        // The metadata string is "$3,00" but the label must read "$3", so the button does not copy
        // the store's localized string as it is.
        Assert.Equal("$3", PriceLabel(month).text);
        // A $3 month spread over about 30 days gives $0.10 a day, which the per-day label must
        // contain.
        Assert.Contains("0.10", GameBoot.GetField<TextMeshPro>(month, "_pricePerDayLabel").text);
        // The price is saved as a string in PlayerPrefs under the product id followed by
        // "_PRICES_DATA".
        Assert.Contains("$1.99", PlayerPrefs.GetString("disable_ads_PRICES_DATA"));

        // Started again without a store connection: the cached price shows.
        StartToMenu(emulation: true, keepPrefs: true);
        // With no store connection in this boot, the price can only come from the string the
        // previous boot cached.
        Assert.Equal("$1.99", PriceLabel(GameScenes.MainMenu.Store.NoAds).text);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// A release build whose store connects but does not approve a purchase unless
    /// TestApproveNextPurchase was called first.
    /// </summary>
    [Fact]
    public void TheMainMenuShowsPricesRefusesAnUnpaidPurchaseAndOpensAndClosesTheFullVersionPopup()
    {
        var inApp = StartToMenu();
        var container = GameBoot.Container;
        var menu = GameScenes.MainMenu.Store;
        var popups = container.Resolve<PopupManager>();
        var cancels = 0;
        inApp.OnPurchaseCancel += () => cancels++;
        // The connecting-to-store screen stays hidden until a purchase starts.
        Assert.False(StoreScreen(inApp).activeSelf);
        Assert.Equal("$1.99", PriceLabel(menu.NoAds).text);

        Assert.True(GameBoot.Tap(menu.NoAds));
        Assert.True(StoreScreen(inApp).activeSelf);
        // On this platform the screen's text names Google Play.
        Assert.Contains("Google Play", StoreScreen(inApp).GetComponentInChildren<TextMeshPro>().text);
        // Within three frames the request reaches the store and comes back refused: exactly one
        // request, one cancel, the screen hidden again and ads still on.
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "disable_ads" }, UnityPurchasing.PurchaseRequests);
        Assert.Equal(1, cancels);
        Assert.False(StoreScreen(inApp).activeSelf);
        Assert.True(container.Resolve<IContentService>().AdsEnabled);
        Assert.True(menu.NoAds.gameObject.activeSelf);
        // A refused purchase leaves every menu store button in place.
        Assert.True(menu.FreeVersion.gameObject.activeSelf && menu.Offer.gameObject.activeSelf);

        var popup = OpenOffer();
        var offer = popup.GetComponentsInChildren<InAppPurchaseSubscribeButton>();
        // The full-version popup has three subscribe buttons, and each shows the default $1.99.
        Assert.Equal(3, offer.Length);
        Assert.All(offer, b => Assert.Equal("$1.99", PriceLabel(b).text));
        // The first button's per-day text matches $1.99 spread over 7 days, about $0.28.
        Assert.Equal("only $0.28 a day", GameBoot.GetField<TextMeshPro>(offer[0], "_pricePerDayLabel").text);
        EngineHost.RunSeconds(4f);
        Assert.True(GameBoot.Tap(popup.GetComponentInChildren<PopupCloseButton>()));
        EngineHost.RunSeconds(0.5f);
        Assert.False(popups.IsAnyPopupsOpened);
        // Unity's overloaded == treats a destroyed object as null, so this checks that closing
        // destroyed the popup instead of only hiding it.
        Assert.True(popup == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PurchaseIsNotGrantedOfflineOrOnAReceiptThatCannotBeVerified()
    {
        var inApp = StartToMenu();
        var events = new List<string>();
        inApp.OnPurchaseCancel += () => events.Add("cancel");
        inApp.OnPurchaseSuccesses += product => events.Add("bought " + product);
        var noAds = GameScenes.MainMenu.Store.NoAds;

        // Reachability is checked before the store is asked: offline, an info popup opens, no
        // request is sent and the store screen never shows.
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.True(GameBoot.Tap(noAds));
        EngineHost.RunFrames(3);
        Assert.True(MNPopup.Current.IsOpen);
        Assert.Empty(UnityPurchasing.PurchaseRequests);
        Assert.False(StoreScreen(inApp).activeSelf);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Here the store approves the purchase and the product gets a receipt, yet the app raises
        // only OnPurchaseCancel and ads stay on, so a receipt alone does not grant the product.
        UnityPurchasing.TestApproveNextPurchase();
        Assert.True(GameBoot.Tap(noAds));
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "disable_ads" }, UnityPurchasing.PurchaseRequests);
        Assert.True(UnityPurchasing.Controller.products.WithID("disable_ads").hasReceipt);
        Assert.Equal(new[] { "cancel" }, events);
        Assert.True(GameBoot.Container.Resolve<IContentService>().AdsEnabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EmulationStoreIsNotUsedInAReleaseBuild()
    {
        var inApp = StartToMenu();
        // Emulation is switched on after boot in a release build, but the year subscription still
        // goes to the real store, is refused, and unlocks nothing.
        inApp.IsEmulationActive = true;
        var cancels = 0;
        inApp.OnPurchaseCancel += () => cancels++;

        Assert.True(GameBoot.Tap(OfferButton(OpenOffer(), InAppProduct.FullVersionSubscription_year)));
        EngineHost.RunSeconds(1.5f);

        Assert.Equal(new[] { "full_version_subscription_year" }, UnityPurchasing.PurchaseRequests);
        Assert.Equal(1, cancels);
        Assert.False(GameBoot.Container.Resolve<IContentService>().IsUnlockAll);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EmulatedDisableAdsTurnsAdsOffAndStaysOwnedAfterRestart()
    {
        var inApp = StartToMenu(emulation: true);
        var content = GameBoot.Container.Resolve<IContentService>();
        var events = new List<string>();
        content.OnAdsDisabled += () => events.Add("ads off");
        content.OnUnlockAll += () => events.Add("unlock all");
        var noAds = GameScenes.MainMenu.Store.NoAds;

        Assert.True(GameBoot.Tap(noAds));
        EngineHost.RunFrame();
        Assert.True(StoreScreen(inApp).activeSelf);
        // The emulated purchase keeps the store screen up for about a second before it grants the
        // product.
        EngineHost.RunSeconds(1.1f);

        Assert.False(StoreScreen(inApp).activeSelf);
        // The non-consumable DisableAds raises OnAdsDisabled only, not OnUnlockAll, and never
        // reaches UnityPurchasing.
        Assert.Equal(new[] { "ads off" }, events);
        Assert.False(content.AdsEnabled);
        Assert.False(content.IsUnlockAll);
        Assert.False(noAds.gameObject.activeSelf);
        Assert.Empty(UnityPurchasing.PurchaseRequests);

        // Started again as released: the store connects, and the purchase stays.
        StartToMenu(keepPrefs: true);
        // After a release restart with the same prefs, the emulated purchase still counts as owned
        // once the store has connected.
        Assert.True(GameBoot.Container.Resolve<InAppDictionary>().GetProductData<NonConcumableProductData>(InAppProduct.DisableAds).IsPurchased);
        Assert.False(GameBoot.Container.Resolve<IContentService>().AdsEnabled);
        Assert.False(GameScenes.MainMenu.Store.NoAds.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EmulatedSubscriptionUnlocksAllClosesThePopupAndEndsWithItsPeriod()
    {
        StartToMenu(emulation: true);
        var content = GameBoot.Container.Resolve<IContentService>();
        var popups = GameBoot.Container.Resolve<PopupManager>();
        var events = new List<string>();
        content.OnUnlockAll += () => events.Add("unlock all");
        content.OnAdsDisabled += () => events.Add("ads off");
        var menu = GameScenes.MainMenu.Store;

        var popup = OpenOffer();
        Assert.True(GameBoot.Tap(OfferButton(popup, InAppProduct.FullVersionSubscription_month)));
        EngineHost.RunSeconds(1.5f);

        // The subscription raises OnUnlockAll before OnAdsDisabled.
        Assert.Equal(new[] { "unlock all", "ads off" }, events);
        Assert.True(content.IsUnlockAll);
        Assert.False(content.AdsEnabled);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.True(popup == null);
        // With everything unlocked, the menu hides its free-version, offer and subscribe buttons.
        Assert.False(menu.FreeVersion.gameObject.activeSelf);
        Assert.False(menu.Offer.gameObject.activeSelf);
        Assert.False(menu.Subscribe.gameObject.activeSelf);

        StartToMenu(emulation: true, keepPrefs: true);
        Assert.True(GameBoot.Container.Resolve<IContentService>().IsUnlockAll);
        // atStart runs before the logo, so TimeService already holds a server time six minutes
        // ahead when the subscription is checked, and by then the emulated month has ended.
        StartToMenu(emulation: true, keepPrefs: true, atStart: () => TimeServerAnswers(System.DateTime.UtcNow.AddMinutes(6)));
        Assert.False(GameBoot.Container.Resolve<IContentService>().IsUnlockAll);
        Assert.True(GameBoot.Container.Resolve<IContentService>().AdsEnabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TimeServiceTakesTheTimeServersAnswerAtTheStart()
    {
        // The using statement shuts down the local time server when the test ends.
        using var server = TimeServerStandIn.LocalTimeServer.Start();
        StartToMenu();
        var timeService = GameBoot.Container.Resolve<TimeService>();
        Assert.True(GameBoot.GetField<bool>(timeService, "timeRequestCompleted"));
        // The server's answer must fall between two minutes before and one minute after the test's
        // own clock.
        Assert.InRange(timeService.GlobalUtcTime, System.DateTime.UtcNow.AddMinutes(-2), System.DateTime.UtcNow.AddMinutes(1));
    }

    /// <summary>
    /// Starts the app (again, with keepPrefs: its saved prefs stay) and plays the logo to the main
    /// menu. With emulation it is a debug build whose emulation store is on before the logo would
    /// connect the store.
    /// </summary>
    private static InAppController StartToMenu(bool emulation = false, bool keepPrefs = false, System.Action afterReset = null, System.Action atStart = null)
    {
        // Boot's delegate runs after the reset and before the app starts, so the build type and
        // any test prices are in place first; keepPrefs keeps PlayerPrefs through the reset.
        GameBoot.Boot(() =>
        {
            Debug.isDebugBuild = emulation;
            afterReset?.Invoke();
        }, keepPrefs);
        var inApp = GameBoot.Container.Resolve<InAppController>();
        // The emulation flag is set after boot but before PlayLogo, which is when the store would
        // connect.
        inApp.IsEmulationActive = emulation;
        atStart?.Invoke();
        Assert.True(GameBoot.PlayLogo(30));
        // After PlayLogo reports the menu, one more frame lets the menu finish starting before the
        // caller taps anything.
        EngineHost.RunFrame();
        return inApp;
    }

    /// <summary>Taps the main menu's ButtonSubscribe; the full-version popup it opens.</summary>
    private static PopupFullVersion OpenOffer()
    {
        // The popup takes half a second to open before it can be found under the PopupManager.
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Store.Subscribe));
        EngineHost.RunSeconds(0.5f);
        return GameBoot.Container.Resolve<PopupManager>().GetComponentInChildren<PopupFullVersion>();
    }

    private static InAppPurchaseSubscribeButton OfferButton(PopupFullVersion popup, InAppProduct product)
    {
        // Inactive buttons are searched too, and Single throws when no button, or more than one,
        // has the product in _productType.
        return popup.GetComponentsInChildren<InAppPurchaseSubscribeButton>(true).Single(b => GameBoot.GetField<InAppProduct>(b, "_productType") == product);
    }

    /// <summary>The time server's answer as TimeService keeps it (the stand-in server answers only the real time).</summary>
    private static void TimeServerAnswers(System.DateTime utcNow)
    {
        var timeService = GameBoot.Container.Resolve<TimeService>();
        // These are the three fields a finished time request leaves, and pairing the time with the
        // current realtimeSinceStartup records the answer as taken right now.
        GameBoot.SetField(timeService, "cachedRequestTime", utcNow);
        GameBoot.SetField(timeService, "cachedTimeSinceStartup", Time.realtimeSinceStartup);
        GameBoot.SetField(timeService, "timeRequestCompleted", true);
    }

    private static GameObject StoreScreen(InAppController inApp) => GameBoot.GetField<GameObject>(inApp, "_connectionToStoreScreen");

    private static GameObject PriceObject(InAppPurchaseProductButton button) => GameBoot.GetField<GameObject>(button, "_priceObj");

    /// <summary>
    /// Only the first of the button's price labels is read, so an empty list throws.
    /// </summary>
    private static TextMeshPro PriceLabel(InAppPurchaseProductButton button) => GameBoot.GetField<List<TextMeshPro>>(button, "_priceTextMeshes")[0];
}
