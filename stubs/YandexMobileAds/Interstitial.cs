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
        private readonly SdkAd _ad = new SdkAd(oneLoadAtATime: true);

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
            return _ad.IsLoaded;
        }

        public void LoadAd(AdRequest request)
        {
            _ad.Load(() => OnInterstitialLoaded?.Invoke(this, EventArgs.Empty));
        }

        public void Show()
        {
            _ad.Show(
                () => OnInterstitialShown?.Invoke(this, EventArgs.Empty),
                () => OnInterstitialDismissed?.Invoke(this, EventArgs.Empty),
                () => OnInterstitialFailedToShow?.Invoke(this, new AdFailureEventArgs { Message = "Interstitial is not loaded." }));
        }

        public void Destroy()
        {
            _ad.Destroy();
        }
    }
}
