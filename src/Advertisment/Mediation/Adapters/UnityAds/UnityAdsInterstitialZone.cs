/*
 * Shows a Unity Ads interstitial for one placement. Readiness comes from Monetization.IsReady, so
 * Load does nothing.
 */
using Advertisment.Mediation.Data;
using UnityEngine.Monetization;

namespace Advertisment.Mediation.Adapters.UnityAds
{
    public class UnityAdsInterstitialZone : AbstractAdsZone<UnityAdsAdapter>, IInterstitialZone
    {
        public ShowAdPlacementContent _interstitial;

        public override AdType AdType => AdType.Interstitial;
        public override bool IsLoaded => Monetization.IsReady(ZoneData.ZoneId);

        public UnityAdsInterstitialZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
        }

        public void Show(string tag)
        {
            // The placement content is fetched on the first Show and reused afterwards. The
            // as-cast yields null if the content is not a ShowAdPlacementContent.
            if (_interstitial == null)
            {
                _interstitial = Monetization.GetPlacementContent(ZoneData.ZoneId) as ShowAdPlacementContent;
            }   
            
            _interstitial.Show(FinishCallback);
            // Showed is reported right after the show call, before the finish callback.
            // FinishCallback reports Closed whatever the result.
            _adapter.Showed(ZoneData, AdType);
        }

        private void FinishCallback(ShowResult result)
        {
            _adapter.Closed(ZoneData, AdType);
        }
    }
}
