/*
 * Shows a Unity Ads rewarded ad for one placement. Readiness comes from Monetization.IsReady, and
 * the content is fetched on the first Show and cached.
 */
using Advertisment.Mediation.Data;
using UnityEngine.Monetization;

namespace Advertisment.Mediation.Adapters.UnityAds
{
    public class UnityAdsRewardZone : AbstractAdsZone<UnityAdsAdapter>, IRewardZone
    {
        public ShowAdPlacementContent _reward;

        public override AdType AdType => AdType.Rewarded;
        public override bool IsLoaded => Monetization.IsReady(ZoneData.ZoneId);

        public UnityAdsRewardZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
        }

        public void Show(string tag)
        {
            if (_reward == null)
            {
                _reward = Monetization.GetPlacementContent(ZoneData.ZoneId) as ShowAdPlacementContent;
            }   
            
            _reward.Show(FinishCallback);
            _adapter.Showed(ZoneData, AdType);
        }

        private void FinishCallback(ShowResult result)
        {
            // Only a Finished result earns the reward, which is reported with an empty tag;
            // skipped or failed shows report only Closed. The reward is always reported before
            // Closed.
            if (result == ShowResult.Finished)
            {
                _adapter.RewardRecieved(ZoneData, string.Empty);
            }
            
            _adapter.Closed(ZoneData, AdType);
        }
    }
}
