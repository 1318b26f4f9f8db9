/*
 * Loads and shows one Audience Network rewarded video for a zone. Each Load disposes the previous
 * RewardedVideoAd, creates a new one registered with the listener GameObject the adapter provides
 * for this zone id, and wires delegates that report load, failure, impression, click, reward and
 * close to the adapter. Readiness is a local flag set only by the load callback.
 */
using UnityEngine;
using Zenject;
using AudienceNetwork;
using Advertisment.Mediation.Data;

namespace Advertisment.Mediation.Adapters.FacebookAudience
{
    public class FacebookAudienceRewardZone : AbstractAdsZone<FacebookAudienceAdapter>, IRewardZone
    {
        [Inject]
        private readonly FacebookAudienceAdapter _facebookAudienceAdapter;
        private RewardedVideoAd _reward;
        private bool _isLoaded;

        public override AdType AdType
        {
            get
            {
                return AdType.Rewarded;
            }
        }
        public override bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
        }

        public FacebookAudienceRewardZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "FacebookAudience zone id IsNullOrEmpty", Color.red);

                return;
            }

            // Only one video object is kept per zone; the old one is disposed before it is
            // replaced.
            if (_reward != null) _reward.Dispose();

            _reward = new RewardedVideoAd(ZoneData.ZoneId);
            // The listener object comes from the adapter, keyed by this zone's id.
            _reward.Register(_facebookAudienceAdapter.GetAdListenerGameObject(ZoneData.ZoneId));

            // Cleared before the request so IsLoaded reads false while the new video loads and
            // after a failed load.
            _isLoaded = false;
            IsLoadingInProgress = true;
            _reward.RewardedVideoAdDidLoad = delegate()
            {
                _isLoaded = true;
                IsLoadingInProgress = false;
                _adapter.Loaded(ZoneData, AdType);
            };
            _reward.RewardedVideoAdDidFailWithError = delegate (string error) 
            {
                _debugService.Log("DEBUG_ADS", $"FacebookAudience<{ZoneData.ZoneId}> error : {error}");

                // Failure does not touch _isLoaded, which Load has already cleared.
                IsLoadingInProgress = false;
                _adapter.FailedLoad(ZoneData, AdType, error);
            };
            _reward.RewardedVideoAdWillLogImpression = delegate()
            {
                _adapter.Showed(ZoneData, AdType);
            };
            _reward.RewardedVideoAdDidClick = delegate()
            {
                _adapter.Clicked(ZoneData, AdType);
            };
            _reward.RewardedVideoAdComplete = delegate()
            {
                // Only a video watched to its end rewards; it completes before it closes.
                _adapter.RewardRecieved(ZoneData, string.Empty);
            };
            _reward.RewardedVideoAdDidClose = delegate()
            {
                // Loading starts before the close is reported, so the next video is already being
                // fetched.
                Load();

                _adapter.Closed(ZoneData, AdType);
            };
            
            _reward.LoadAd();

        }

        public void Show(string tag)
        {
            // Show does not check IsLoaded itself.
            _reward.Show();
        }
    }
}
