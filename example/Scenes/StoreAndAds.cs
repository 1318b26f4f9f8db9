using System.Collections.Generic;
using Advertisment.Mediation.Adapters;
using Advertisment.Mediation.Adapters.Crosspromo;
using Advertisment.Mediation.Adapters.FacebookAudience;
using Advertisment.Mediation.TestSuite;
using InAppPurchasing;
using TMPro;
using UnityEngine;

/// <summary>
/// The store's and the ads' objects: the connection-to-store screen, the full-version popup's
/// offer, the native ads views, the ad test suite, and the main menu's buttons for them. Buttons
/// of the UI canvases call their object's methods as the editor wires them (persistent listeners).
/// </summary>
public static class StoreAndAds
{
    /// <summary>The InAppController prefab: its connection-to-store screen is saved hidden and holds its label.</summary>
    public static GameObject ConnectionToStoreScreen()
    {
        var controller = Prefabs.Create<InAppController>("ConnectionToStoreScreen");
        var screen = GameBoot.GetField<GameObject>(controller, "_connectionToStoreScreen");
        var label = GameBoot.Add<InAppConnectionToStoreLabel>("Label", screen.transform);
        GameBoot.SetField(label, "_labels", new List<TMP_Text> { label.gameObject.AddComponent<TextMeshPro>() });
        screen.SetActive(false);
        return controller.gameObject;
    }

    /// <summary>The offer: the week trial left of centre, the paid month and year beside it, and the close button.</summary>
    public static void RegisterFullVersionPopup()
    {
        var popup = GameScenes.Popup<PopupFullVersion>(PopupId.FullVersion);
        var trial = GameBoot.GetField<Transform>(popup, "_trialSubscribeButton");
        trial.localPosition = new Vector3(-2f, 0f, 0f);
        BuyButton<InAppPurchaseSubscribeButton>(trial.gameObject, InAppProduct.FullVersionSubscription_week);
        var paid = GameBoot.GetField<GameObject>(popup, "_paidSubscribeButtons").transform;
        BuyButton<InAppPurchaseSubscribeButton>(Child("Month", paid, 0f), InAppProduct.FullVersionSubscription_month);
        BuyButton<InAppPurchaseSubscribeButton>(Child("Year", paid, 2f), InAppProduct.FullVersionSubscription_year);
    }

    /// <summary>
    /// The native ads canvas: the cross-promo banner (a tap on its image opens the app, its close
    /// button runs the close action) and interstitial (a tap on its image opens the app, its close
    /// button hides it), and the Audience Network banner (its icon and call-to-action button are UI
    /// images, a tap on its AdChoices image opens the AdChoices link); each view is saved hidden
    /// until it is shown.
    /// </summary>
    public static GameObject NativeAds()
    {
        var view = Prefabs.Create<MediationNativeAdsView>("NativeAds");
        var banner = GameBoot.GetField<CrosspromoNativeBannerView>(view, "_crosspromoBannerView");
        UiButton(GameBoot.GetField<UnityEngine.UI.Image>(banner, "_image").gameObject, banner, nameof(banner.Click));
        UiButton(Child("CloseButton", banner.transform, 0f), banner, nameof(banner.CloseBannerClick));
        var interstitial = GameBoot.GetField<CrosspromoNativeInterstitialView>(view, "_crosspromoInterstitialView");
        UiButton(GameBoot.GetField<UnityEngine.UI.Image>(interstitial, "_image").gameObject, interstitial, nameof(interstitial.Click));
        UiButton(GameBoot.GetField<Transform>(interstitial, "_closeButton").gameObject, interstitial, nameof(interstitial.Hide));
        var facebook = GameBoot.GetField<FacebookAudienceNativeBannerView>(view, "_facebookAudienceBannerView");
        GameBoot.GetField<GameObject>(facebook, "_iconImage").AddComponent<UnityEngine.UI.Image>();
        GameBoot.GetField<UnityEngine.UI.Button>(facebook, "_bannerTransitionButton").gameObject.AddComponent<UnityEngine.UI.Image>();
        UiButton(GameBoot.GetField<UnityEngine.UI.Image>(facebook, "_choicesImage").gameObject, facebook, nameof(facebook.AdChoicesTapped));
        foreach (var hidden in new Component[] { banner, interstitial, facebook })
        {
            hidden.gameObject.SetActive(false);
        }

        return view.gameObject;
    }

    /// <summary>The ad test suite panel (saved hidden): its zone button prefab, the ad type picker, a button that starts the banner rotation again and a close button.</summary>
    public static GameObject TestSuite()
    {
        var suite = Prefabs.Create<MediationTestSuiteController>("MediationTestSuite");
        var zoneButton = Prefabs.Create<MediationTestSuiteAdsZoneButton>("ZoneButton");
        UiButton(zoneButton.gameObject, zoneButton, nameof(zoneButton.Click));
        GameBoot.SetField(suite, "_buttonPrefab", zoneButton.gameObject);
        GameBoot.GetField<UnityEngine.UI.Dropdown>(suite, "_adTypePicker").onValueChanged.AddPersistentListener(suite, nameof(suite.SwitchAdType));
        UiButton(Child("BannersRotationButton", suite.transform, -2f), suite, nameof(suite.StartBannersRotation));
        UiButton(Child("CloseButton", suite.transform, 0f), suite, nameof(suite.Hide));
        suite.gameObject.SetActive(false);
        return suite.gameObject;
    }

    /// <summary>A purchase button for the product on the object, with its price label under its price object.</summary>
    public static T BuyButton<T>(GameObject gameObject, InAppProduct product) where T : InAppPurchaseProductButton
    {
        var button = gameObject.AddComponent<T>();
        GameBoot.SetField(button, "_productType", product);
        Prefabs.Fill(button, 1);
        var price = GameBoot.GetField<GameObject>(button, "_priceObj").AddComponent<TextMeshPro>();
        GameBoot.SetField(button, "_priceTextMeshes", new List<TextMeshPro> { price });
        return button;
    }

    private static void UiButton(GameObject gameObject, Component target, string method)
    {
        gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(target, method);
    }

    private static GameObject Child(string name, Transform parent, float x)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = new Vector3(x, 0f, 0f);
        return child;
    }
}

/// <summary>
/// The main menu's store and ads objects: ButtonSubscribe (it opens the full-version popup), the
/// no-ads purchase that hides once ads are off, the free-version elements that the content code
/// hides, and the button that opens the ad test suite.
/// </summary>
public class MainMenuStore
{
    public readonly ButtonSubscribe Subscribe;
    public readonly InAppPurchaseProductButton NoAds;
    public readonly FreeVersionElement FreeVersion;
    public readonly DisabledOnSubscription Offer;
    public readonly MediationTestSuiteShowButton TestSuiteButton;

    public MainMenuStore(Transform root)
    {
        Subscribe = GameBoot.Add<ButtonSubscribe>("ButtonSubscribe", root);
        GameBoot.SetField(Subscribe, "_popupId", PopupId.FullVersion);
        Prefabs.Fill(Subscribe, 1);
        var noAds = new GameObject("ButtonNoAds");
        noAds.transform.SetParent(root, false);
        NoAds = StoreAndAds.BuyButton<InAppPurchaseProductButton>(noAds, InAppProduct.DisableAds);
        NoAds.gameObject.AddComponent<ButtonNoAdsWatcher>();
        FreeVersion = GameBoot.Add<FreeVersionElement>("FreeVersionElement", root);
        Offer = GameBoot.Add<DisabledOnSubscription>("DisabledOnSubscription", root);
        TestSuiteButton = GameBoot.Add<MediationTestSuiteShowButton>("MediationTestSuiteShowButton", root);
    }
}
