/*
 * Wraps one AdMob banner for a mediation zone: Load builds a new BannerView, wires its events and
 * requests an ad through the adapter, and the handlers report load, failure, opening and close
 * back to the adapter. A loaded banner is hidden at once and appears only when Show is called.
 * Hide both hides it and starts loading a replacement, so each hidden banner is followed by a
 * fresh request.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using Advertisment.Mediation.Data;

namespace Advertisment.Mediation.Adapters.AdMob
{
    public class AdMobBannerZone : AbstractAdsZone<AdMobAdapter>, IBannerZone
    {
        private BannerView _banner;
        /// <summary>
        /// Set only by HandleAdLoaded and cleared when a load starts or fails; IsLoaded also needs
        /// a live banner.
        /// </summary>
        private bool _isLoaded;

        public override AdType AdType
        {
            get
            {
                return AdType.Banner;
            }
        }
        public override bool IsLoaded
        {
            get
            {
                return _banner != null && _isLoaded;
            }
        }

        public AdMobBannerZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "AdMobBanner zone id IsNullOrEmpty", Color.red);

                return;
            }

            // The previous banner is unsubscribed before it is destroyed so its late callbacks
            // cannot change the state of the replacement.
            if (_banner != null)
            {
                _banner.OnAdLoaded -= HandleAdLoaded;
                _banner.OnAdFailedToLoad -= HandleAdFailedToLoad;
                _banner.OnAdOpening -= HandleAdOpened;
                _banner.OnAdClosed -= HandleAdClosed;
                _banner.OnAdLeavingApplication -= HandleAdLeftApplication;
                _banner.Destroy();
            }

            // On iPhone X the banner is placed at fixed coordinates instead of the configured
            // AdPosition.
            _banner = DeviceInfo.IsIphoneX ? 
                new BannerView(ZoneData.ZoneId, AdMobAdapterSettings.AdSize, 206, 302) : 
                new BannerView(ZoneData.ZoneId, AdMobAdapterSettings.AdSize, AdMobAdapterSettings.AdPosition);

            _banner.OnAdLoaded += HandleAdLoaded;
            _banner.OnAdFailedToLoad += HandleAdFailedToLoad;
            _banner.OnAdOpening += HandleAdOpened;
            _banner.OnAdClosed += HandleAdClosed;
            _banner.OnAdLeavingApplication += HandleAdLeftApplication;

            // Readiness is cleared before the request, so Show does nothing until this new banner
            // reports loaded.
            _isLoaded = false;
            IsLoadingInProgress = true;
            _banner.LoadAd(_adapter.CreateAdRequest());
        }

        public void Show()
        {
            if (IsLoaded == false) return;

            _banner.Show();
        }

        public void Hide()
        {
            if (_banner != null) _banner.Hide();

            Load();
        }

        private void HandleAdLoaded(object sender, EventArgs e)
        {
            // Without this hide the banner would appear as soon as it loads rather than on Show.
            _banner.Hide();

            _isLoaded = true;
            IsLoadingInProgress = false;
            _adapter.Loaded(ZoneData, AdType);
        }

        private void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            _isLoaded = false;
            IsLoadingInProgress = false;
            _adapter.FailedLoad(ZoneData, AdType, e.Message);
        }

        private void HandleAdOpened(object sender, EventArgs e)
        {
            _adapter.Clicked(ZoneData, AdType);
        }

        private void HandleAdClosed(object sender, EventArgs e)
        {
            _adapter.Closed(ZoneData, AdType);
        }

        private void HandleAdLeftApplication(object sender, EventArgs e)
        {

        }
    }
}
