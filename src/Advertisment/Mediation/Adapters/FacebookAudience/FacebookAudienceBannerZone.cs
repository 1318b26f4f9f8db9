/*
 * Loads and shows a Facebook Audience banner for one zone. Load replaces any previous AdView and
 * registers the new one on the adapter's listener object for the zone id. Its callbacks update the
 * loaded and in-progress flags and report load, failure, impression and click to the adapter. Show
 * displays only a banner whose load has succeeded, and Hide disposes it, so another Load is needed
 * before the next Show.
 */
using Advertisment.Mediation.Data;
using AudienceNetwork;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation.Adapters.FacebookAudience
{
    public class FacebookAudienceBannerZone : AbstractAdsZone<FacebookAudienceAdapter>, IBannerZone
    {
        #region InjectFields
        
        [Inject] private readonly FacebookAudienceAdapter _facebookAudienceAdapter;
        
        #endregion

        private AdView _banner;
        
        private bool _isLoaded;
        
        public override AdType AdType => AdType.Banner;
        public override bool IsLoaded => _isLoaded;

        public FacebookAudienceBannerZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            // A null or empty zone id stops here with a log. The flags stay as they were and no
            // callback reaches the adapter.
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "FacebookAudience zone id IsNullOrEmpty", Color.red);
                return;
            }

            // The old banner is disposed before it is replaced and the flag is cleared, so
            // IsLoaded reads false until the new ad's load callback runs.
            DisposeBanner();
            _isLoaded = false;

            _banner = new AdView(ZoneData.ZoneId, FacebookAudienceAdapterSettings.BannerSize);
            _banner.Register(_facebookAudienceAdapter.GetAdListenerGameObject(ZoneData.ZoneId));
            
            IsLoadingInProgress = true;
            
            _banner.AdViewDidLoad = () =>
            {
                _isLoaded = true;
                IsLoadingInProgress = false;
                _adapter.Loaded(ZoneData, AdType);
            };
            _banner.AdViewDidFailWithError = (error) =>
            {
                _debugService.Log("DEBUG_ADS", string.Format("FacebookAudience<{0}> error : {1}", ZoneData.ZoneId, error));
                _isLoaded = false;
                IsLoadingInProgress = false;
                _adapter.FailedLoad(ZoneData, AdType, error);
            };
            _banner.AdViewWillLogImpression = () =>
            {
                _adapter.Showed(ZoneData, AdType);
            };
            _banner.AdViewDidClick = () =>
            {
                _adapter.Clicked(ZoneData, AdType);
            };
            _banner.LoadAd();
        }

        public void Show()
        {
            if (!IsLoaded)
            {
                return;
            }

            _banner.Show(FacebookAudienceAdapterSettings.BannerPosition);
        }

        public void Hide()
        {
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
