// Stand-in for Google Mobile Ads' BannerView (the real SDK cannot run here): LoadAd loads on the next
// frame and, as on a device, the loaded banner becomes visible at once; Show/Hide keep a visible flag;
// Destroy stops every callback.
using System;
using SdkStandIns;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private bool _destroyed;
        private int _loadRequest;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId;
            AdSize = adSize;
            Position = position;
        }

        public BannerView(string adUnitId, AdSize adSize, int x, int y)
        {
            AdUnitId = adUnitId;
            AdSize = adSize;
            X = x;
            Y = y;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public string AdUnitId { get; }
        public AdSize AdSize { get; }
        public AdPosition Position { get; }
        public int X { get; }
        public int Y { get; }

        /// <summary>Host view: whether the banner is on screen.</summary>
        public bool IsVisible { get; private set; }
        public bool IsLoaded { get; private set; }
        public bool IsDestroyed => _destroyed;

        public void LoadAd(AdRequest request)
        {
            if (_destroyed) return;

            int load = ++_loadRequest;
            SdkFrames.After(1, () =>
            {
                if (_destroyed || load != _loadRequest) return;
                IsLoaded = true;
                IsVisible = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (_destroyed) return;
            IsVisible = true;
        }

        public void Hide()
        {
            IsVisible = false;
        }

        public void Destroy()
        {
            _destroyed = true;
            IsVisible = false;
            IsLoaded = false;
        }
    }
}
