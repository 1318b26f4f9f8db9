/*
 * Drives one AdMob interstitial for a mediation zone. Load replaces any earlier InterstitialAd
 * with a new one, subscribes its events and requests an ad built by the adapter; the handlers then
 * forward loaded, failed, opened and closed to the adapter. Readiness is read from the SDK object
 * itself, and closing an ad immediately starts loading the next one before the close is reported.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using Advertisment.Mediation.Data;

namespace Advertisment.Mediation.Adapters.AdMob
{
    public class AdMobInterstitialZone : AbstractAdsZone<AdMobAdapter>, IInterstitialZone
    {
        private InterstitialAd _interstitial;

        public override AdType AdType
        {
            get
            {
                return AdType.Interstitial;
            }
        }
        public override bool IsLoaded
        {
            get
            {
                // Readiness comes straight from the SDK, so it is false until the request made in
                // Load succeeds and again after a new Load replaces the ad.
                return _interstitial != null && _interstitial.IsLoaded();
            }
        }

        public AdMobInterstitialZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "AdMobIntestitial zone id IsNullOrEmpty", Color.red);

                return;
            }

            // Handlers are detached from the old ad before destroying it, so only the current ad
            // drives IsLoadingInProgress and the adapter callbacks.
            if (_interstitial != null)
            {
                _interstitial.OnAdLoaded -= HandleInterstitialLoaded;
                _interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
                _interstitial.OnAdOpening -= HandleInterstitialOpened;
                _interstitial.OnAdClosed -= HandleInterstitialClosed;
                _interstitial.OnAdLeavingApplication -= HandleInterstitialLeftApplication;
                _interstitial.Destroy();
            }

            _interstitial = new InterstitialAd(ZoneData.ZoneId);
            _interstitial.OnAdLoaded += HandleInterstitialLoaded;
            _interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            _interstitial.OnAdOpening += HandleInterstitialOpened;
            _interstitial.OnAdClosed += HandleInterstitialClosed;
            _interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

            IsLoadingInProgress = true;
            _interstitial.LoadAd(_adapter.CreateAdRequest());
        }

        /// <summary>
        /// The tag argument is not used; nothing is shown unless the SDK reports a loaded ad.
        /// </summary>
        public void Show(string tag)
        {
            if (IsLoaded == false) return;

            _interstitial.Show();
        }

        private void HandleInterstitialLoaded(object sender, EventArgs e)
        {
            IsLoadingInProgress = false;
            _adapter.Loaded(ZoneData, AdType);
        }

        private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            IsLoadingInProgress = false;
            _adapter.FailedLoad(ZoneData, AdType, e.Message);
        }

        private void HandleInterstitialOpened(object sender, EventArgs e)
        {
            // Opening is reported as a show here, whereas the banner zone reports it as a click.
            _adapter.Showed(ZoneData, AdType);
        }

        private void HandleInterstitialClosed(object sender, EventArgs e)
        {
            // Reloading first means the replacement request is already under way when the adapter
            // hears about the close.
            Load();
            _adapter.Closed(ZoneData, AdType);
        }

        private void HandleInterstitialLeftApplication(object sender, EventArgs e)
        {

        }
    }
}
