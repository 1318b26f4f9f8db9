/*
 * Loads and shows a Yandex banner for one zone. Load detaches the handlers from any previous
 * Banner and destroys it, then builds a new one with the configured size and position and requests
 * an ad through the adapter. The handlers update the loaded and in-progress flags and pass load,
 * failure, open and close events to the adapter. Hide hides the banner and starts a new Load, so
 * the zone is reloading whenever the banner is not shown.
 */
using System;
using Advertisment.Mediation.Data;
using UnityEngine;
using YandexMobileAds;
using YandexMobileAds.Base;

namespace Advertisment.Mediation.Adapters.Yandex
{
    public class YandexBannerZone : AbstractAdsZone<YandexAdapter>, IBannerZone
    {
        private Banner _banner;
        
        private bool _isLoaded;

        public override AdType AdType => AdType.Banner;
        /// <summary>
        /// False before the first Load, because _banner is then null, and during every reload,
        /// because Load clears _isLoaded.
        /// </summary>
        public override bool IsLoaded => _banner != null && _isLoaded;
        

        public YandexBannerZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "YandexBanner zone id IsNullOrEmpty", Color.red);
                return;
            }

            if (_banner != null)
            {
                // Handlers are detached before Destroy so the old banner's events cannot reach
                // this zone and change the flags of its replacement.
                _banner.OnAdLoaded -= HandleAdLoaded;
                _banner.OnAdFailedToLoad -= HandleAdFailedToLoad;
                _banner.OnAdOpened -= HandleAdOpened;
                _banner.OnAdClosed -= HandleAdClosed;
                _banner.OnAdLeftApplication -= HandleAdLeftApplication;
                _banner.Destroy();
            }
            
            _banner = new Banner(ZoneData.ZoneId, YandexAdapterSettings.BannerSize, YandexAdapterSettings.BannerAdPosition);
            _banner.OnAdLoaded += HandleAdLoaded;
            _banner.OnAdFailedToLoad += HandleAdFailedToLoad;
            _banner.OnAdOpened += HandleAdOpened;
            _banner.OnAdClosed += HandleAdClosed;
            _banner.OnAdLeftApplication += HandleAdLeftApplication;

            _isLoaded = false;
            IsLoadingInProgress = true;
            _banner.LoadAd(_adapter.CreateAdRequest());
        }

        public void Show()
        {
            if (!IsLoaded)
            {
                return;
            }

            _banner.Show();
        }
        
        public void Hide()
        {
            if (_banner != null)
            {
                _banner.Hide();
            }

            // Hiding starts a fresh load that destroys this banner, so IsLoaded stays false until
            // HandleAdLoaded runs for the new one.
            Load();
        }

        #region BannerZoneHandlers Handlers

        public void HandleAdLoaded(object sender, EventArgs args)
        {
            //Баннер сразу после подгузки показывается. Такой хак чтобы по факту загруженности не сразу показывался
            _banner.Hide();
            
            _isLoaded = true;
            IsLoadingInProgress = false;
            _adapter.Loaded(ZoneData, AdType);
        }

        public void HandleAdFailedToLoad(object sender, AdFailureEventArgs args)
        {
            _isLoaded = false;
            IsLoadingInProgress = false;
            _adapter.FailedLoad(ZoneData, AdType, args.Message);
        }

        /// <summary>
        /// Opening the banner is reported to the adapter as a click.
        /// </summary>
        public void HandleAdOpened(object sender, EventArgs args)
        {
            _adapter.Clicked(ZoneData, AdType);
        }
        
        public void HandleAdClosed(object sender, System.EventArgs args)
        {
            _adapter.Closed(ZoneData, AdType);
        }
        
        public void HandleAdLeftApplication(object sender, System.EventArgs args)
        {
        }

        #endregion
    }
}
