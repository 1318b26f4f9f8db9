// Stand-in for Facebook Audience Network's NativeAdBase and NativeBannerAd (the real SDK cannot run
// here): LoadAd loads on the next frame with fixed placeholder texts; registering views for
// interaction logs the impression on the next frame, and a tap on the call-to-action view's button reports
// the click; Dispose stops every callback and invalidates the ad. Callbacks are settable members, as in the SDK.
using System;
using SdkStandIns;
using UnityEngine;

namespace AudienceNetwork
{
    public abstract class NativeAdBase : IDisposable
    {
        private readonly SdkAd _ad = new SdkAd(oneLoadAtATime: false);
        private bool _impressionLogged;

        protected NativeAdBase(string placementId)
        {
            PlacementId = placementId;
        }

        public FBNativeAdBridgeCallback NativeAdDidLoad { get; set; }
        public FBNativeAdBridgeCallback NativeAdWillLogImpression { get; set; }
        public FBNativeAdBridgeErrorCallback NativeAdDidFailWithError { get; set; }
        public FBNativeAdBridgeCallback NativeAdDidClick { get; set; }
        public FBNativeAdBridgeCallback NativeAdDidFinishHandlingClick { get; set; }

        public string PlacementId { get; }
        public bool IsDisposed => _ad.Destroyed;

        // Filled when the ad has loaded; the texts are placeholders, as from a test ad.
        public string AdvertiserName { get; private set; }
        public string SocialContext { get; private set; }
        public string SponsoredTranslation { get; private set; }
        public string CallToAction { get; private set; }
        public string AdChoicesText { get; private set; }
        // A reserved never-resolving host: the stand-in serves no images.
        public string AdChoicesImageURL { get; private set; }
        public string AdChoicesLinkURL { get; private set; }

        public void LoadAd()
        {
            _ad.Load(() =>
            {
                AdvertiserName = "Test Advertiser";
                SocialContext = "Test ad";
                SponsoredTranslation = "Sponsored";
                CallToAction = "Install Now";
                AdChoicesText = "AdChoices";
                AdChoicesImageURL = "https://adchoices.invalid/icon.png";
                AdChoicesLinkURL = "https://adchoices.invalid/";
                NativeAdDidLoad?.Invoke();
            });
        }

        public bool IsValid()
        {
            return _ad.IsLoaded;
        }

        /// <summary>The impression is logged once, the frame after the ad's views are registered.</summary>
        protected void LogImpressionNextFrame()
        {
            if (!IsValid() || _impressionLogged) return;

            _impressionLogged = true;
            _ad.NextFrame(() => NativeAdWillLogImpression?.Invoke());
        }

        /// <summary>Host hook: the user taps the ad's registered view.</summary>
        public void Click()
        {
            if (!IsValid()) return;
            NativeAdDidClick?.Invoke();
            NativeAdDidFinishHandlingClick?.Invoke();
        }

        public virtual void Dispose()
        {
            _ad.Destroy();
        }
    }

    public class NativeBannerAd : NativeAdBase
    {
        public NativeBannerAd(string placementId) : base(placementId)
        {
        }

        public GameObject RegisteredGameObject { get; private set; }
        public RectTransform RegisteredIconView { get; private set; }
        public RectTransform RegisteredCallToActionView { get; private set; }

        public void RegisterGameObject(GameObject gameObject)
        {
            RegisteredGameObject = gameObject;
        }

        public void RegisterGameObjectsForInteraction(RectTransform iconView, RectTransform callToActionView, Camera camera = null)
        {
            RegisteredIconView = iconView;
            RegisteredCallToActionView = callToActionView;
            var button = callToActionView.GetComponent<UnityEngine.UI.Button>();
            if (button != null)
            {
                button.onClick.RemoveListener(Click);
                button.onClick.AddListener(Click);
            }
            LogImpressionNextFrame();
        }
    }
}
