/*
 * Loads and shows a Yandex interstitial for one zone. Load detaches all handlers from any previous
 * Interstitial and destroys it, then builds and loads a new one with the adapter's request.
 * IsLoaded asks the current ad directly, so the zone keeps no loaded flag. When the ad is shown,
 * the zone reports Showed and Closed together and immediately loads the next ad. A failure to show
 * is reported as FailedShowed.
 */
using System;
using Advertisment.Mediation.Data;
using UnityEngine;
using YandexMobileAds;
using YandexMobileAds.Base;

namespace Advertisment.Mediation.Adapters.Yandex
{
    public class YandexInterstitialZone : AbstractAdsZone<YandexAdapter>, IInterstitialZone
    {
        private Interstitial _interstitial;

        public override AdType AdType => AdType.Interstitial;
        /// <summary>
        /// The ad is null until a Load gets past the zone id check, so with an empty zone id
        /// IsLoaded is false and Show returns early.
        /// </summary>
        public override bool IsLoaded => _interstitial != null && _interstitial.IsLoaded();

        public YandexInterstitialZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override void Load()
        {
            if (string.IsNullOrEmpty(ZoneData.ZoneId))
            {
                _debugService.Log("DEBUG_ADS", "YandexInterstitial zone id IsNullOrEmpty", Color.red);
                return;
            }
            
            // All eight handlers are detached so events from the destroyed ad cannot run against
            // the zone's replacement.
            if (_interstitial != null)
            {
                _interstitial.OnInterstitialLoaded -= HandleInterstitialLoaded;
                _interstitial.OnInterstitialFailedToLoad -= HandleInterstitialFailedToLoad;
                _interstitial.OnInterstitialOpened -= HandleInterstitialOpened;
                _interstitial.OnInterstitialClosed -= HandleInterstitialClosed;
                _interstitial.OnInterstitialLeftApplication -= HandleInterstitialLeftApplication;
                _interstitial.OnInterstitialShown -= HandleInterstitialShown;
                _interstitial.OnInterstitialFailedToShow -= HandleInterstitialFailedToShow;
                _interstitial.OnInterstitialDismissed -= HandleInterstitialDismissed;
                _interstitial.Destroy();
            }
            
            _interstitial = new Interstitial(ZoneData.ZoneId);
            _interstitial.OnInterstitialLoaded += HandleInterstitialLoaded;
            _interstitial.OnInterstitialFailedToLoad += HandleInterstitialFailedToLoad;
            _interstitial.OnInterstitialOpened += HandleInterstitialOpened;
            _interstitial.OnInterstitialClosed += HandleInterstitialClosed;
            _interstitial.OnInterstitialLeftApplication += HandleInterstitialLeftApplication;
            _interstitial.OnInterstitialShown += HandleInterstitialShown;
            _interstitial.OnInterstitialFailedToShow += HandleInterstitialFailedToShow;
            _interstitial.OnInterstitialDismissed += HandleInterstitialDismissed;
            
            // Either load handler clears this flag; a load that never calls back leaves it set.
            IsLoadingInProgress = true;
            _interstitial.LoadAd(_adapter.CreateAdRequest());
        }

        public void Show(string tag)
        {
            if (!IsLoaded)
            {
                return;
            }

            _interstitial.Show();
        }

        #region InterstitialZone Handlers

        public void HandleInterstitialLoaded(object sender, EventArgs args)
        {
            IsLoadingInProgress = false;
            _adapter.Loaded(ZoneData, AdType);
        }

        /// <summary>
        /// The adapter receives the SDK's failure message. IsLoaded stays false because it asks the
        /// ad itself.
        /// </summary>
        public void HandleInterstitialFailedToLoad(object sender, AdFailureEventArgs args)
        {
            IsLoadingInProgress = false;
            _adapter.FailedLoad(ZoneData, AdType, args.Message);
        }

        /// <summary>
        /// The opened, closed and left-application events are subscribed and detached on each
        /// reload, but their handlers report nothing.
        /// </summary>
        public void HandleInterstitialOpened(object sender, EventArgs args)
        {
        }

        public void HandleInterstitialClosed(object sender, EventArgs args)
        {
        }
        
        public void HandleInterstitialLeftApplication(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Showed and Closed are both reported on the shown event, and Load then replaces this
        /// interstitial, so the next Show must wait for the new load to finish.
        /// </summary>
        public void HandleInterstitialShown(object sender, EventArgs args)
        {
            _adapter.Showed(ZoneData, AdType);
            _adapter.Closed(ZoneData, AdType);
            Load();
        }
        
        public void HandleInterstitialFailedToShow(object sender, AdFailureEventArgs args)
        {
            _adapter.FailedShowed(ZoneData, AdType);
        }

        public void HandleInterstitialDismissed(object sender, EventArgs args)
        {
            Debug.Log("YANDEX DISMISSED");
        }

        #endregion
    }
}
