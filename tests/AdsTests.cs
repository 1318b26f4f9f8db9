/*
 * End-to-end tests of the game's advertising. Each test boots the game through GameBoot, sometimes
 * with an action that runs before boot to save a mediation config or set Debug.isDebugBuild, and
 * then plays the logo scene. It resolves the ad controllers from the returned container and drives
 * the engine with EngineHost.RunUntil, RunFrames and RunSeconds. It then asserts on ad events,
 * AudioListener.volume, EngineHost.OpenedUrls and view state, reading private members through
 * GameBoot.GetField. Purchase turns ads off by buying the full version, and every test except the
 * consent one ends by requiring EngineHost.Exceptions to be empty.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Advertisment;
using Advertisment.Additional;
using Advertisment.Mediation;
using Advertisment.Mediation.Adapters;
using Advertisment.Mediation.Adapters.Crosspromo;
using Advertisment.Mediation.Adapters.FacebookAudience;
using Advertisment.Mediation.Crosspromo;
using AdServerStandIn;
using AudienceNetwork;
using Advertisment.Mediation.TestSuite;
using Common.ContentService;
using Common.Utils;
using InAppPurchasing;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

public class AdsTests
{
    /// <summary>
    /// Covers three things: AudioListener.volume goes to 0 while an interstitial shows, a rewarded
    /// ad reports exactly the tag given to Show, and after the full version is bought neither ad
    /// type shows.
    /// </summary>
    [Fact]
    public void InterstitialMutesSoundWhileShowingRewardedEndsWithItsTagAndNoneShowWithAdsDisabled()
    {
        var container = GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        var ads = container.Resolve<AdvertismentController>();
        // Showing only makes sense once both ad types have loaded, so the test waits for both and
        // fails if they never become available.
        Assert.True(EngineHost.RunUntil(() => ads.IsAvailable(AdType.Interstitial) && ads.IsAvailable(AdType.Rewarded)));
        var shown = new List<AdType>();
        var rewards = new List<string>();
        ads.OnShowed += (id, type) => shown.Add(type);
        ads.OnRewardRecieved += (id, tag) => rewards.Add(tag);

        ads.Show(AdType.Interstitial);
        Assert.True(EngineHost.RunUntil(() => shown.Contains(AdType.Interstitial), 10));
        // Right after OnShowed the sound is muted; three frames later it is back to 1, so the ad
        // has closed within those frames.
        Assert.Equal(0f, AudioListener.volume);
        EngineHost.RunFrames(3);
        Assert.Equal(1f, AudioListener.volume);
        ads.Show(AdType.Rewarded, "coins");
        EngineHost.RunFrames(5);
        Assert.Equal(new[] { "coins" }, rewards);

        Purchase(container, InAppProduct.FullVersion);
        Assert.False(container.Resolve<IContentService>().AdsEnabled);
        // Buying the full version clears AdsEnabled but not availability, so whether Show acts
        // depends on AdsEnabled rather than IsAvailable.
        Assert.True(ads.IsAvailable(AdType.Interstitial));
        ads.Show(AdType.Interstitial);
        ads.Show(AdType.Rewarded, "coins");
        EngineHost.RunFrames(5);
        // The list still holds only the two ads shown before the purchase, so the two Show calls
        // after it added nothing.
        Assert.Equal(new[] { AdType.Interstitial, AdType.Rewarded }, shown);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BannerShowsRotatesAmongLoadedZonesHidesAndStaysHiddenOnceAdsAreDisabled()
    {
        // The action saves a config with two banner zones, AdMob then Yandex, before boot, so the
        // boot uses these zones rather than the default placeholder zones listed in the test-suite
        // test.
        var container = GameBoot.Boot(() => FileManager.Save("MediationData.json", "{\"AdTypesData\":[{\"AdType\":\"Banner\",\"ZonesData\":[" +
            "{\"Network\":\"AdMob\",\"ZoneId\":\"admob-banner\"},{\"Network\":\"Yandex\",\"ZoneId\":\"yandex-banner\"}]}]}"));
        Assert.True(GameBoot.PlayLogo(30));
        var behavior = container.Resolve<MediationAdBehavior>();
        var banners = container.Resolve<AdvertismentBannerController>();

        // The main menu shows the banner.
        Assert.True(EngineHost.RunUntil(() => behavior.CurrentBanner != null, 3000));
        // The first banner shown is the first zone of the saved list.
        Assert.Equal("admob-banner", behavior.CurrentBanner.ZoneData.ZoneId);
        Assert.True(IsOnScreen(behavior.CurrentBanner));
        var first = behavior.CurrentBanner;
        // After each BannerRotationTime the next zone takes over and the previous SDK banner
        // leaves the screen; with two zones the third period brings back the same object as the
        // first.
        EngineHost.RunSeconds(AdvertismentBannerController.BannerRotationTime);
        Assert.Equal("yandex-banner", behavior.CurrentBanner.ZoneData.ZoneId);
        Assert.True(IsOnScreen(behavior.CurrentBanner));
        Assert.False(IsOnScreen(first));
        EngineHost.RunSeconds(AdvertismentBannerController.BannerRotationTime);
        Assert.Same(first, behavior.CurrentBanner);

        var shownZone = behavior.CurrentBanner;
        // Hide clears CurrentBanner and hides its SDK banner but leaves rotation on, so a banner
        // is back within one rotation period.
        behavior.Hide(AdType.Banner);
        Assert.Null(behavior.CurrentBanner);
        Assert.False(IsOnScreen(shownZone));
        EngineHost.RunSeconds(AdvertismentBannerController.BannerRotationTime);
        Assert.NotNull(behavior.CurrentBanner);

        // The purchase both hides the banner and turns rotation off; a later Show brings nothing
        // back even after two periods.
        Purchase(container, InAppProduct.FullVersion);
        Assert.Null(behavior.CurrentBanner);
        Assert.False(banners.RotationEnabled);
        banners.Show();
        EngineHost.RunSeconds(AdvertismentBannerController.BannerRotationTime * 2);
        Assert.Null(behavior.CurrentBanner);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheServedCrosspromoBannerOpensTheAppAndRunsItsCloseActionAndTheInterstitialClosesOnItsButton()
    {
        // The local server supplies the crosspromo content for this test and is disposed when the
        // method ends.
        using var server = LocalAdServer.Start();
        var container = GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        var crosspromo = container.Resolve<CrosspromoContoller>();
        Assert.True(EngineHost.RunUntil(() => crosspromo.IsBannerLoaded && crosspromo.IsInterstitialLoaded, 300));
        var ads = container.Resolve<AdvertismentController>();
        var events = new List<string>();
        ads.OnShowed += (id, type) => events.Add("showed " + type);
        ads.OnClosed += (id, type) => events.Add("closed " + type);

        container.Resolve<AdvertismentBannerController>().Show();
        var nativeAds = container.Resolve<MediationNativeAdsView>();
        var banner = nativeAds.GetComponentInChildren<CrosspromoNativeBannerView>();
        var bannerImage = GameBoot.GetField<Image>(banner, "_image");
        // The sprite comes from the served image, whose width is 8.
        Assert.Equal(8, bannerImage.sprite.texture.width);
        // Three presses, the image once and the close button twice, leave these three URLs in
        // OpenedUrls, in this order.
        bannerImage.GetComponent<Button>().Press();
        var closeBanner = banner.transform.Find("CloseButton").GetComponent<Button>();
        closeBanner.Press();
        closeBanner.Press();
        Assert.Equal(new[] { "https://store.example/apps/promoted-game", "https://store.example/apps/promoted-game",
            "https://store.example/apps/promoted-game/about" }, EngineHost.OpenedUrls);
        // After switching to "ru" the same image opens the Russian store path, so the link follows
        // the current language; index 3 is the fourth URL opened.
        container.Resolve<ILocalizationController>().LocalizationChange("ru");
        bannerImage.GetComponent<Button>().Press();
        Assert.Equal("https://store.example/ru/apps/promoted-game", EngineHost.OpenedUrls[3]);

        ads.Show(AdType.Interstitial);
        var interstitial = nativeAds.GetComponentInChildren<CrosspromoNativeInterstitialView>();
        Assert.Equal(3, GameBoot.GetField<Image>(interstitial, "_image").sprite.texture.height);
        // The test waits 3.5 seconds of engine time before pressing the interstitial's close
        // button, and one more frame before checking.
        EngineHost.RunSeconds(3.5f);
        GameBoot.GetField<Transform>(interstitial, "_closeButton").GetComponent<Button>().Press();
        EngineHost.RunFrame();
        Assert.False(interstitial.gameObject.activeSelf);
        Assert.Equal(1f, AudioListener.volume);
        // The interstitial produced exactly one OnShowed and one OnClosed, and the sound is back
        // to 1.
        Assert.Equal(new[] { "showed Interstitial", "closed Interstitial" }, events);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AFacebookAudienceVideoRewardsThenClosesAndTheSoundComesBackAndOneClosedBeforeItsEndDoesNotReward()
    {
        // Only the Rewarded type gets an Audience Network zone.
        var container = GameBoot.Boot(() => SaveFacebookAudienceZones("Rewarded"));
        Assert.True(GameBoot.PlayLogo(30));
        var ads = container.Resolve<AdvertismentController>();
        Assert.True(EngineHost.RunUntil(() => ads.IsAvailable(AdType.Rewarded)));
        var events = new List<string>();
        ads.OnShowed += (id, type) => events.Add("showed " + type);
        ads.OnRewardRecieved += (id, tag) => events.Add("reward " + tag);
        ads.OnClosed += (id, type) => events.Add("closed " + type);

        ads.Show(AdType.Rewarded, "friend");
        EngineHost.RunFrames(5);
        // Within five frames the video raises showed, then the reward with the "friend" tag, then
        // closed.
        Assert.Equal(new[] { "showed Rewarded", "reward friend", "closed Rewarded" }, events);
        Assert.Equal(1f, AudioListener.volume);

        // The next video is closed before its end: no reward.
        Assert.True(EngineHost.RunUntil(() => ads.IsAvailable(AdType.Rewarded)));
        // Private fields lead from the rewarded mediation to its first zone's RewardedVideoAd;
        // setting ClosedBeforeTheEnd makes the next video end early.
        var rewarded = GameBoot.GetField<object>(container.Resolve<MediationAdBehavior>(), "_mediationReward");
        GameBoot.GetField<RewardedVideoAd>(GameBoot.GetField<List<IAdsZone>>(rewarded, "_zones")[0], "_reward").ClosedBeforeTheEnd = true;
        ads.Show(AdType.Rewarded, "friend");
        EngineHost.RunFrames(5);
        // Skip(3) drops the first video's three events, so this checks only the early-closed
        // video, which brings no reward.
        Assert.Equal(new[] { "showed Rewarded", "closed Rewarded" }, events.Skip(3));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheFacebookAudienceBannerFillsItsTextsOpensAdChoicesAndTheSuiteButtonStartsTheRotationAgain()
    {
        // Debug build is on before boot, and all three ad types use Audience Network zones.
        var container = GameBoot.Boot(() =>
        {
            Debug.isDebugBuild = true;
            SaveFacebookAudienceZones("Banner", "Interstitial", "Rewarded");
        });
        Assert.True(GameBoot.PlayLogo(30));
        var behavior = container.Resolve<MediationAdBehavior>();
        var shown = new List<AdType>();
        var clicked = new List<AdType>();
        container.Resolve<AdvertismentController>().OnShowed += (id, type) => shown.Add(type);
        container.Resolve<AdvertismentController>().OnClicked += (id, type) => clicked.Add(type);
        Assert.True(EngineHost.RunUntil(() => behavior.CurrentBanner != null, 3000));
        EngineHost.RunSeconds(0.5f);
        var view = container.Resolve<MediationNativeAdsView>().GetComponentInChildren<FacebookAudienceNativeBannerView>();
        var ad = GameBoot.GetField<NativeBannerAd>(view, "_nativeBannerAd");
        // Each label's text equals the matching NativeBannerAd property, paired by position in the
        // two arrays.
        Assert.Equal(new[] { ad.AdvertiserName, ad.SocialContext, ad.SponsoredTranslation, ad.CallToAction, ad.AdChoicesText },
            new[] { "_advertiserNameLabel", "_socialContextLabel", "_sponsoredLabel", "_callToActionButtonLabel", "_choicesLabel" }
                .Select(label => GameBoot.GetField<TextMeshProUGUI>(view, label).text));
        Assert.Equal(new[] { AdType.Banner }, shown);
        // The press is reported as a Banner click one frame later.
        GameBoot.GetField<Button>(view, "_bannerTransitionButton").Press();
        EngineHost.RunFrame();
        Assert.Equal(new[] { AdType.Banner }, clicked);
        GameBoot.GetField<Image>(view, "_choicesImage").GetComponent<Button>().Press();
        // The AdChoices image opens the ad's AdChoicesLinkURL, and that is the only URL opened in
        // this test.
        Assert.Equal(new[] { ad.AdChoicesLinkURL }, EngineHost.OpenedUrls);

        // The suite's button of the banner on screen hides it and stops the rotation; the rotation button starts it again.
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Store.TestSuiteButton));
        var suite = container.Resolve<MediationTestSuiteController>();
        var rotation = container.Resolve<AdvertismentBannerController>();
        GameBoot.GetField<Transform>(suite, "_bannerParent").GetComponentInChildren<Button>().Press();
        Assert.False(view.gameObject.activeInHierarchy);
        Assert.False(rotation.RotationEnabled);
        suite.transform.Find("BannersRotationButton").GetComponent<Button>().Press();
        Assert.True(rotation.RotationEnabled);
        // Rotation brings the Audience Network banner view back into the active hierarchy.
        Assert.True(EngineHost.RunUntil(() => view.gameObject.activeInHierarchy, 3000));
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The region of CultureInfo.CurrentCulture decides whether consent is asked; the finally block
    /// restores the culture so the change does not leak past this test.
    /// </summary>
    [Fact]
    public void ConsentIsAskedByRegionStoresTheAnswerAndReportsTheCoppaAge()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
            GameBoot.Boot();
            Assert.True(GameBoot.PlayLogo(7));
            // The cast gives access to ConsentExists, ConsentResult and UserAge through
            // AskForConsent.
            var consent = (AskForConsent)GameBoot.Container.Resolve<IAskForConsent>();
            Assert.False(consent.IsAskingNeeded());
            Assert.True(consent.ConsentExists && consent.ConsentResult);
            // UserAge equals the 7 passed to PlayLogo.
            Assert.Equal(7, consent.UserAge);

            // The app started again in a region that asks: the logo's consent window waits for the answer.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Prefs are kept from the previous boot, yet under de-DE no consent exists and asking
            // is needed.
            GameBoot.Boot(keepPrefs: true);
            consent = (AskForConsent)GameBoot.Container.Resolve<IAskForConsent>();
            Assert.True(consent.IsAskingNeeded());
            Assert.False(consent.ConsentExists);
            var answers = new List<bool>();
            consent.OnConsentAnswer += answers.Add;
            // No PlayLogo call here: the engine runs until the logo's disagree button is shown,
            // and the test fails if it never appears.
            Assert.True(EngineHost.RunUntil(() => GameBoot.Logo.DisagreeButton.gameObject.activeInHierarchy, 600));
            // The answer reaches OnConsentAnswer and is stored as an existing consent whose result
            // is false.
            GameBoot.Logo.DisagreeButton.Press();
            Assert.Equal(new[] { false }, answers);
            Assert.True(consent.ConsentExists);
            Assert.False(consent.ConsentResult);

            // A third boot with kept prefs still finds the stored answer.
            GameBoot.Boot(keepPrefs: true);
            Assert.True(GameBoot.Container.Resolve<IAskForConsent>().ConsentExists);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TestSuiteButtonOpensTheSuiteListingZonesByTypeAndShowsThePressedZoneWithTheAdsLog()
    {
        var container = GameBoot.Boot(() => Debug.isDebugBuild = true);
        Assert.True(GameBoot.PlayLogo(30));
        var ads = container.Resolve<AdvertismentController>();
        Assert.True(EngineHost.RunUntil(() => ads.IsAvailable(AdType.Interstitial)));
        var shown = new List<AdType>();
        ads.OnShowed += (id, type) => shown.Add(type);

        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Store.TestSuiteButton));
        var suite = container.Resolve<MediationTestSuiteController>();
        Assert.True(suite.IsShowed);
        // Each list holds exactly one button, named Network<ZoneId>, for the default config's
        // placeholder zone of that type.
        Assert.Equal("AdMob<admob-banner-placeholder>", ZoneButtonNames(suite, "_bannerParent").Single());
        Assert.Equal("AdMob<admob-interstitial-placeholder>", ZoneButtonNames(suite, "_interstitialParent").Single());
        Assert.Equal("AdMob<admob-rewarded-placeholder>", ZoneButtonNames(suite, "_rewardParent").Single());

        GameBoot.GetField<Dropdown>(suite, "_adTypePicker").value = 1;
        GameBoot.GetField<Transform>(suite, "_interstitialParent").GetComponentInChildren<Button>().Press();
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { AdType.Interstitial }, shown);
        var log = suite.GetComponentInChildren<MediationTestSuiteLogPanel>(true);
        // The log panel may be inactive, hence the true passed to GetComponentInChildren; its
        // label holds the [DEBUG_ADS] line for the shown zone.
        Assert.Contains("[DEBUG_ADS] AdMob<admob-interstitial-placeholder> on showed: Interstitial", GameBoot.GetField<TextMeshProUGUI>(log, "_logLabel").text);
        suite.transform.Find("CloseButton").GetComponent<Button>().Press();
        Assert.False(suite.IsShowed);
        // After the suite closes, tk2d presses work again.
        Assert.True(tk2dUIManager.Instance.InputEnabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Includes inactive buttons and returns their GameObject names.
    /// </summary>
    private static IEnumerable<string> ZoneButtonNames(MediationTestSuiteController suite, string parent)
    {
        return GameBoot.GetField<Transform>(suite, parent).GetComponentsInChildren<MediationTestSuiteAdsZoneButton>(true).Select(b => b.name);
    }

    /// <summary>A saved mediation config whose zones of the ad types are Audience Network's.</summary>
    private static void SaveFacebookAudienceZones(params string[] adTypes)
    {
        // For ("Rewarded") this builds
        // {"AdTypesData":[{"AdType":"Rewarded","ZonesData":[{"Network":"FacebookAudience","ZoneId":"zone"}]}]};
        // the doubled braces in the interpolated string are literal braces.
        var zones = "\"ZonesData\":[{\"Network\":\"FacebookAudience\",\"ZoneId\":\"zone\"}]";
        FileManager.Save("MediationData.json", "{\"AdTypesData\":[" + string.Join(",", adTypes.Select(type => $"{{\"AdType\":\"{type}\",{zones}}}")) + "]}");
    }

    /// <summary>Whether the SDK's banner behind the zone is on screen.</summary>
    private static bool IsOnScreen(IBannerZone zone)
    {
        // The SDK banner object is read from the zone's private _banner field and its IsVisible
        // property is read by reflection, so any zone type with those members works.
        var sdkBanner = GameBoot.GetField<object>(zone, "_banner");
        return (bool)sdkBanner.GetType().GetProperty("IsVisible").GetValue(sdkBanner);
    }

    /// <summary>Buys a product through the debug build's emulation store, as the cheat panel's store would.</summary>
    private static void Purchase(DiContainer container, InAppProduct product)
    {
        // The emulation store is used, with debug build set first; the 1.2 seconds of engine time
        // run before callers check the purchase's effects.
        Debug.isDebugBuild = true;
        var inApp = container.Resolve<InAppController>();
        inApp.IsEmulationActive = true;
        inApp.PurchaseProduct(product);
        EngineHost.RunSeconds(1.2f);
    }
}
