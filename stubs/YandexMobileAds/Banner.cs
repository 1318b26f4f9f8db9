// Stand-in for Yandex Mobile Ads' Banner (the real SDK cannot run here): LoadAd loads on the next
// frame and, as on a device, the loaded banner shows at once; Show/Hide keep a visible flag; Destroy
// stops every callback.
using System;
using SdkStandIns;
using YandexMobileAds.Base;

namespace YandexMobileAds
{
    public class Banner
    {
        private readonly SdkBanner _banner = new SdkBanner();

        public Banner(string blockId, AdSize adSize, AdPosition adPosition)
        {
            BlockId = blockId;
            AdSize = adSize;
            Position = adPosition;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailureEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpened;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeftApplication;

        public string BlockId { get; }
        public AdSize AdSize { get; }
        public AdPosition Position { get; }

        /// <summary>Host view: whether the banner is on screen.</summary>
        public bool IsVisible => _banner.Visible;
        public bool IsDestroyed => _banner.Destroyed;

        public void LoadAd(AdRequest request)
        {
            _banner.Load(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));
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
        }
    }
}
