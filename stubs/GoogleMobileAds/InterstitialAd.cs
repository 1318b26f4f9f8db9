// Stand-in for Google Mobile Ads' InterstitialAd (the real SDK cannot run here): LoadAd loads on the
// next frame; Show opens on the next frame and closes one frame later; Destroy stops every callback.
using System;
using SdkStandIns;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private bool _destroyed;
        private bool _loaded;
        private bool _loading;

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
        public bool IsShowing { get; private set; }

        public bool IsLoaded()
        {
            return _loaded && !_destroyed;
        }

        public void LoadAd(AdRequest request)
        {
            if (_destroyed || _loading) return;

            _loading = true;
            SdkFrames.After(1, () =>
            {
                _loading = false;
                if (_destroyed) return;
                _loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (_destroyed || !_loaded || IsShowing) return;

            // An interstitial is shown once; it must be loaded again afterwards.
            _loaded = false;
            IsShowing = true;
            SdkFrames.After(1, () =>
            {
                if (_destroyed) return;
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                SdkFrames.After(1, () =>
                {
                    IsShowing = false;
                    if (_destroyed) return;
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }

        public void Destroy()
        {
            _destroyed = true;
            _loaded = false;
            IsShowing = false;
        }
    }
}
