// Stand-in for Google Mobile Ads' BannerView (the real SDK cannot run here): LoadAd loads on the next
// frame and, as on a device, the loaded banner becomes visible at once; Show/Hide keep a visible flag;
// Destroy stops every callback.
using System;
using SdkStandIns;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private readonly SdkBanner _banner = new SdkBanner();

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
        public bool IsVisible => _banner.Visible;
        public bool IsLoaded { get; private set; }
        public bool IsDestroyed => _banner.Destroyed;

        public void LoadAd(AdRequest request)
        {
            _banner.Load(() =>
            {
                IsLoaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            _banner.Show();
        }

        public void Hide()
        {
            _banner.Hide();
        }

        public void Destroy()
        {
            _banner.Destroy();
            IsLoaded = false;
        }
    }
}
