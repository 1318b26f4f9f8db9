/*
 * Loads one Audience Network native banner for a zone and hands it to the shared native ads view
 * for display. Each Load disposes the previous banner, creates a new NativeBannerAd registered to
 * the view's canvas, and sets delegates that report load, failure, impression and click to the
 * adapter. Hide removes the view and disposes the banner without loading another.
 */
using AudienceNetwork;
using UnityEngine;
using Zenject;
using Advertisment.Mediation.Data;

namespace Advertisment.Mediation.Adapters.FacebookAudience
{
    public class FacebookAudienceNativeBannerZone : AbstractAdsZone<FacebookAudienceAdapter>, IBannerZone
    {
        [Inject]
        private readonly MediationNativeAdsView _nativeAdsView;
        private NativeBannerAd _banner;
        private bool _isLoaded;

        public override AdType AdType
        {
            get
            {
                return AdType.Banner;
            }
        }
        public override bool IsLoaded
        {
            get
            {
                // After Hide the disposed banner is still referenced, so the cleared _isLoaded is
                // what keeps this false.
                return _isLoaded && _banner != null && _banner.IsValid();
            }
        }

        public FacebookAudienceNativeBannerZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "FacebookAudience zone id IsNullOrEmpty", Color.red);

                return;
            }

            DisposeBanner();

            _banner = new NativeBannerAd(ZoneData.ZoneId);
            // The ad is tied to the native ads view's canvas GameObject rather than to this zone.
            _banner.RegisterGameObject(_nativeAdsView.Canvas.gameObject);

            IsLoadingInProgress = true;
            // Delegates are assigned, not added, so each new banner has exactly one handler per
            // callback.
            _banner.NativeAdDidLoad = delegate()
            {
                _isLoaded = true;
                IsLoadingInProgress = false;
                _adapter.Loaded(ZoneData, AdType);
            };

            _banner.NativeAdDidFailWithError = delegate (string error)
            {
                _debugService.Log("DEBUG_ADS", $"FacebookAudience<{ZoneData.ZoneId}> error : {error}");

                _isLoaded = false;
                IsLoadingInProgress = false;
                _adapter.FailedLoad(ZoneData, AdType, error);
            };

            _banner.NativeAdWillLogImpression = delegate()
            {
                _adapter.Showed(ZoneData, AdType);
            };

            _banner.NativeAdDidClick = delegate()
            {
                _adapter.Clicked(ZoneData, AdType);
            };

            _banner.LoadAd();
        }

        public void Show()
        {
            if (IsLoaded == false) return;

            // The banner object itself is passed on for the view to read its content.
            _nativeAdsView.Show(AdType, MediationNetwork.FacebookAudience, _banner);
        }

        public void Hide()
        {
            _nativeAdsView.Hide(AdType);

            DisposeBanner();

            _isLoaded = false;
        }

        private void DisposeBanner()
        {
            if (_banner != null)
            {
                _banner.Dispose();
            }
        }
    }
}
