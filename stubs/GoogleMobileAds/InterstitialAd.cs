// Stand-in for Google Mobile Ads' InterstitialAd (the real SDK cannot run here): LoadAd loads on the
// next frame; Show opens on the next frame and closes one frame later; Destroy stops every callback.
using System;
using SdkStandIns;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private readonly SdkAd _ad = new SdkAd(oneLoadAtATime: true);

        public InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public string AdUnitId { get; }

        /// <summary>Host view: true between the opening and the closing of a shown ad.</summary>
        public bool IsShowing => _ad.Showing;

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
            // An interstitial is shown once; it must be loaded again afterwards.
            _ad.Show(() => OnAdOpening?.Invoke(this, EventArgs.Empty), () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy()
        {
            _ad.Destroy();
        }
    }
}
