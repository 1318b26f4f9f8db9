// Stand-in for Google Mobile Ads' RewardedAd (the real SDK cannot run here): LoadAd loads on the next
// frame; Show opens on the next frame, then earns the reward and closes one frame later; a Show with
// nothing loaded reports a failed show.
using System;
using SdkStandIns;

namespace GoogleMobileAds.Api
{
    public class RewardedAd
    {
        private bool _loaded;
        private bool _loading;
        private bool _showing;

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
            return _loaded;
        }

        public void LoadAd(AdRequest request)
        {
            if (_loading) return;

            _loading = true;
            SdkFrames.After(1, () =>
            {
                _loading = false;
                _loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (_showing) return;

            if (!_loaded)
            {
                SdkFrames.After(1, () => OnAdFailedToShow?.Invoke(this, new AdErrorEventArgs { Message = "The ad is not ready to be shown." }));
                return;
            }

            _loaded = false;
            _showing = true;
            SdkFrames.After(1, () =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                SdkFrames.After(1, () =>
                {
                    _showing = false;
                    OnUserEarnedReward?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }
    }
}
