// Stand-in for Google Mobile Ads' RewardedAd (the real SDK cannot run here): LoadAd loads on the next
// frame; Show opens on the next frame, then earns the reward and closes one frame later; a Show with
// nothing loaded reports a failed show.
using System;
using SdkStandIns;

namespace GoogleMobileAds.Api
{
    public class RewardedAd
    {
        private readonly SdkAd _ad = new SdkAd(oneLoadAtATime: true);

        public RewardedAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow;
        public event EventHandler<Reward> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;

        public string AdUnitId { get; }

        public bool IsLoaded()
        {
            return _ad.IsLoaded;
        }

        public void LoadAd(AdRequest request)
        {
            _ad.Load(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));
        }

        public void Show()
        {
            _ad.Show(
                () => OnAdOpening?.Invoke(this, EventArgs.Empty),
                () =>
                {
                    OnUserEarnedReward?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                },
                () => OnAdFailedToShow?.Invoke(this, new AdErrorEventArgs { Message = "The ad is not ready to be shown." }));
        }
    }
}
