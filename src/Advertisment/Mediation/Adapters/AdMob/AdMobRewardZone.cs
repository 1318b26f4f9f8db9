/*
 * Wraps one AdMob rewarded ad for a mediation zone and reports its lifecycle to the owning
 * adapter. Load replaces any previous RewardedAd with a new one, wires six handlers, and marks
 * loading in progress until the loaded or failed-to-load callback clears it. A failed show and a
 * close both call Load again, so the zone queues a replacement ad after each use.
 */
using System;
using Advertisment.Mediation.Data;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Advertisment.Mediation.Adapters.AdMob
{
    public class AdMobRewardZone : AbstractAdsZone<AdMobAdapter>, IRewardZone
    {
        private RewardedAd _rewardedAd;
        public override AdType AdType => AdType.Rewarded;
        /// <summary>
        /// True only after Load has created an ad and the SDK reports it ready.
        /// </summary>
        public override bool IsLoaded => _rewardedAd != null && _rewardedAd.IsLoaded();

        public AdMobRewardZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            // Without a zone id it returns before creating or touching any ad.
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "AdMobReward zone id IsNullOrEmpty", Color.red);
                return;
            }
                
            // Detaches handlers from the old instance so its late callbacks no longer reach this
            // zone once it is replaced.
            if (_rewardedAd != null)
            {
                _rewardedAd.OnAdLoaded -= HandleRewardedAdLoaded;
                _rewardedAd.OnAdFailedToLoad -= HandleRewardedAdFailedToLoad;
                _rewardedAd.OnAdOpening -= HandleRewardedAdOpening;
                _rewardedAd.OnAdFailedToShow -= HandleRewardedAdFailedToShow;
                _rewardedAd.OnUserEarnedReward -= HandleUserEarnedReward;
                _rewardedAd.OnAdClosed -= HandleRewardedAdClosed;
            }

            _rewardedAd = new RewardedAd(ZoneData.ZoneId);
            _rewardedAd.OnAdLoaded += HandleRewardedAdLoaded;
            _rewardedAd.OnAdFailedToLoad += HandleRewardedAdFailedToLoad;
            _rewardedAd.OnAdOpening += HandleRewardedAdOpening;
            _rewardedAd.OnAdFailedToShow += HandleRewardedAdFailedToShow;
            _rewardedAd.OnUserEarnedReward += HandleUserEarnedReward;
            _rewardedAd.OnAdClosed += HandleRewardedAdClosed;

            IsLoadingInProgress = true;
            _rewardedAd.LoadAd(_adapter.CreateAdRequest());
        }

        /// <summary>
        /// Requires a prior Load so that _rewardedAd exists; the tag argument is not used.
        /// </summary>
        public void Show(string tag)
        {
            _rewardedAd.Show();
        }

        private void HandleRewardedAdLoaded(object sender, EventArgs e)
        {
            IsLoadingInProgress = false;
            _adapter.Loaded(ZoneData, AdType);
        }

        private void HandleRewardedAdFailedToLoad(object sender, AdErrorEventArgs e)
        {
            IsLoadingInProgress = false;
            _adapter.FailedLoad(ZoneData, AdType, e.Message);
        }

        private void HandleRewardedAdOpening(object sender, EventArgs e)
        {
            _adapter.Showed(ZoneData, AdType);
        }

        private void HandleRewardedAdFailedToShow(object sender, AdErrorEventArgs e)
        {
            _adapter.FailedShowed(ZoneData, AdType);
            // Reloads at once so a replacement ad is ready for the next show request.
            Load();
        }

        private void HandleUserEarnedReward(object sender, Reward e)
        {
            // Only the reward type string is forwarded; the amount in Reward is not passed on.
            _adapter.RewardRecieved(ZoneData, e.Type);
        }

        private void HandleRewardedAdClosed(object sender, EventArgs e)
        {
            _adapter.Closed(ZoneData, AdType);
            Load();
        }
    }
}
