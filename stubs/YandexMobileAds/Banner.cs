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
        private bool _destroyed;
        private int _loadRequest;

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
        public bool IsVisible { get; private set; }
        public bool IsDestroyed => _destroyed;

        public void LoadAd(AdRequest request)
        {
            if (_destroyed) return;

            int load = ++_loadRequest;
            SdkFrames.After(1, () =>
            {
                if (_destroyed || load != _loadRequest) return;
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
        }
    }
}
