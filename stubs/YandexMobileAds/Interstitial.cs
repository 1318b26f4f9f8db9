// Stand-in for Yandex Mobile Ads' Interstitial (the real SDK cannot run here): LoadAd loads on the
// next frame; Show reports "shown" on the next frame and "dismissed" one frame later; Destroy stops
// every callback.
using System;
using SdkStandIns;
using YandexMobileAds.Base;

namespace YandexMobileAds
{
    public class Interstitial
    {
        private bool _destroyed;
        private bool _loaded;
        private bool _loading;
        private bool _showing;

        public Interstitial(string blockId)
        {
            BlockId = blockId;
        }

        public event EventHandler<EventArgs> OnInterstitialLoaded;
        public event EventHandler<AdFailureEventArgs> OnInterstitialFailedToLoad;
        public event EventHandler<EventArgs> OnInterstitialOpened;
        public event EventHandler<EventArgs> OnInterstitialClosed;
        public event EventHandler<EventArgs> OnInterstitialLeftApplication;
        public event EventHandler<EventArgs> OnInterstitialShown;
        public event EventHandler<AdFailureEventArgs> OnInterstitialFailedToShow;
        public event EventHandler<EventArgs> OnInterstitialDismissed;

        public string BlockId { get; }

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
                OnInterstitialLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (_destroyed || _showing) return;

            if (!_loaded)
            {
                SdkFrames.After(1, () =>
                {
                    if (_destroyed) return;
                    OnInterstitialFailedToShow?.Invoke(this, new AdFailureEventArgs { Message = "Interstitial is not loaded." });
                });
                return;
            }

            _loaded = false;
            _showing = true;
            SdkFrames.After(1, () =>
            {
                if (_destroyed) return;
                OnInterstitialShown?.Invoke(this, EventArgs.Empty);
                SdkFrames.After(1, () =>
                {
                    _showing = false;
                    if (_destroyed) return;
                    OnInterstitialDismissed?.Invoke(this, EventArgs.Empty);
                });
            });
        }

        public void Destroy()
        {
            _destroyed = true;
            _loaded = false;
        }
    }
}
