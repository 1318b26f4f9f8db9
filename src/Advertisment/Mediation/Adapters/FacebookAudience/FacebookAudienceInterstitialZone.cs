/*
 * Loads and shows a Facebook Audience interstitial for one zone. Load disposes any previous
 * InterstitialAd and creates a new one registered on the adapter's per-zone listener object. Its
 * callbacks update the flags and report to the adapter. Closing the ad starts the next Load before
 * Closed is reported, so after each show the zone already has a new interstitial loading.
 */
using Advertisment.Mediation.Data;
using AudienceNetwork;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation.Adapters.FacebookAudience
{
    public class FacebookAudienceInterstitialZone : AbstractAdsZone<FacebookAudienceAdapter>, IInterstitialZone
    {
        #region InjectFields
        
        [Inject] private readonly FacebookAudienceAdapter _facebookAudienceAdapter;
        
        #endregion
        
        private InterstitialAd _interstitial;
        
        private bool _isLoaded;
        
        public override AdType AdType => AdType.Interstitial;
        public override bool IsLoaded => _isLoaded;
        
        public FacebookAudienceInterstitialZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "FacebookAudience zone id IsNullOrEmpty", Color.red);
                return;
            }

            if (_interstitial != null)
            {
                _interstitial.Dispose();
            }
            
            _interstitial = new InterstitialAd(ZoneData.ZoneId);
            _interstitial.Register(_facebookAudienceAdapter.GetAdListenerGameObject(ZoneData.ZoneId));
            
            _isLoaded = false;
            IsLoadingInProgress = true;
            
            _interstitial.InterstitialAdDidLoad = () =>
            {
                _isLoaded = true;
                IsLoadingInProgress = false;
                _adapter.Loaded(ZoneData, AdType);
            };
            _interstitial.InterstitialAdDidFailWithError = (error) =>
            {
                _debugService.Log("DEBUG_ADS", string.Format("FacebookAudience<{0}> error : {1}", ZoneData.ZoneId, error));
                // On failure only the in-progress flag is cleared; _isLoaded was set false before
                // LoadAd and stays false.
                IsLoadingInProgress = false;
                _adapter.FailedLoad(ZoneData, AdType, error);
            };
            _interstitial.InterstitialAdWillLogImpression = () =>
            {
                _adapter.Showed(ZoneData, AdType);
            };
            _interstitial.InterstitialAdDidClick = () =>
            {
                _adapter.Clicked(ZoneData, AdType);
            };
            _interstitial.InterstitialAdDidClose = () =>
            {
                // Because the reload comes first, the adapter hears Closed with a fresh load
                // already in progress for this zone.
                Load();
                _adapter.Closed(ZoneData, AdType);
            };
            
            _interstitial.LoadAd();
        }

        public void Show(string tag)
        {
            // Show does not consult IsLoaded or the tag. It calls the current ad directly, so a
            // prior Load must have created _interstitial.
            _interstitial.Show();
        }
    }
}
