/*
 * Keeps the current cross-promotion banner and interstitial for the active language and reports
 * whether their cached images exist. Init polls CrosspromoLoadManager until data arrives from the
 * network, then stops polling and starts the image downloads. Zones are chosen again on every data
 * load and every language change. Closing the banner opens its main link at most once per 24
 * hours; otherwise it runs the zone's own close action.
 */
using System;
using Common.Utils;
using Localization;
using UnityEngine;
using Zenject;
using System.Linq;

namespace Advertisment.Mediation.Crosspromo
{
    public class CrosspromoContoller : MonoBehaviour
    {
        private const string LastMissClickTimePrefsName = "CROSSPROMO_LAST_MISS_CLICK_TIME";
        private const float LoadDelay = 20f;
        private const int MissClickCooldownInHours = 24;

        /// <summary>
        /// Ad type then zone id, e.g. Banner with zone id en gives Banner_en.png;
        /// CrosspromoLoadManager saves images under this same name.
        /// </summary>
        public const string ImageCachedPath = "{0}_{1}.png";

        [Inject] private readonly IInternetConnection _internetConnection;

        [Inject] private readonly ILocalizationController _localizationController;

        [Inject] private readonly CrosspromoLoadManager _crosspromoLoadManager;
        
        [Inject] private readonly CrosspromoBaseActions _crosspromoBaseActions;

        private readonly SerializedPrefsTime _lastMissClickTime = new SerializedPrefsTime(LastMissClickTimePrefsName, DateTime.MinValue);

        private CrosspromoData _crosspromoData;
        private CrosspromoZoneData _currentBanner;
        private CrosspromoZoneData _currentInterstitial;
        private bool _isDataLoadedFromInternet;
    
        private string _bannerFileName => GetImageFileName(AdType.Banner, _currentBanner);
        private string _interstitialFileName => GetImageFileName(AdType.Interstitial, _currentInterstitial);

        /// <summary>
        /// Counts as loaded only once the chosen zone's image file has been downloaded, not merely
        /// when the data exists.
        /// </summary>
        public bool IsBannerLoaded =>
            _currentBanner != null && FileManager.IsFileExists(_bannerFileName);

        public bool IsInterstitialLoaded =>
            _currentInterstitial != null && FileManager.IsFileExists(_interstitialFileName);
        
        private void OnEnable()
        {
            _localizationController.OnLocalizationChange += LocalizationChangeHandler;
        }

        private void OnDisable()
        {
            _localizationController.OnLocalizationChange -= LocalizationChangeHandler;
        }

        private void LocalizationChangeHandler(string languageCode)
        {
            _currentBanner = GetZoneData(AdType.Banner);
            _currentInterstitial = GetZoneData(AdType.Interstitial);
        }

        public void Init()
        {
            // First call after 0.1 seconds, then every LoadDelay seconds until LoadDataCallback
            // cancels it.
            InvokeRepeating(nameof(LoadData), 0.1f, LoadDelay);
        }

        private void LoadData()
        {
            // Cache fallback is allowed only while no data is held, so a failed retry does not
            // replace data already in use.
            StartCoroutine(_crosspromoLoadManager.LoadCrosspromoData(LoadDataCallback, _crosspromoData == null));
        }

        private void LoadDataCallback(CrosspromoData crosspromoData, bool loadedFromInternet)
        {
            _isDataLoadedFromInternet = loadedFromInternet;
            _crosspromoData = crosspromoData;
            _currentBanner = GetZoneData(AdType.Banner);
            _currentInterstitial = GetZoneData(AdType.Interstitial);

            // Cached data leaves polling running so fresh data is still fetched later; images are
            // downloaded only for network data.
            if (!_isDataLoadedFromInternet)
                return;
            
            CancelInvoke(nameof(LoadData));
            StartCoroutine(_crosspromoLoadManager.LoadImages(_crosspromoData));
        }

        private CrosspromoZoneData GetZoneData(AdType adType)
        {
            if (_crosspromoData == null)
                return null;
            
            var adTypeData = _crosspromoData.AdTypes.FirstOrDefault(a => a.AdType == adType);
            if (adTypeData == null)
                return null;

            // Prefers a custom zone whose id equals the language code and has a link; with code de
            // and no such zone, the default zone is used.
            return adTypeData.CustomZones.FirstOrDefault(a => a.ZoneId == _localizationController.CurrentLanguageCode && !string.IsNullOrEmpty(a.Url))
                   ?? adTypeData.DefaultZone;
        }

        public Sprite GetBannerSprite()
        {
            if (_currentBanner == null)
                return null;

            return _crosspromoLoadManager.LoadAdsSprite(_bannerFileName);
        }
        
        public Sprite GetInterstitialSprite()
        {
            if (_currentInterstitial == null)
                return null;

            return _crosspromoLoadManager.LoadAdsSprite(_interstitialFileName);
        }

        public void ClickBanner()
        {
            if (_currentBanner == null)
                return;
            
            Application.OpenURL(_currentBanner.Url);
        }

        public static string GetImageFileName(AdType adType, CrosspromoZoneData zoneData)
        {
            // A null zone yields an empty id, e.g. Banner_.png.
            return string.Format(ImageCachedPath, adType.ToString(), zoneData == null ? string.Empty : zoneData.ZoneId);
        }

        public void ClickCloseBanner()
        {
            if (_currentBanner == null)
                return;

            // With the DateTime.MinValue default, the very first close is always past the
            // cooldown.
            var timeSpan = DateTime.Now - _lastMissClickTime.Value;
            if (timeSpan.TotalHours >= MissClickCooldownInHours)
            {
                _lastMissClickTime.Value = DateTime.Now;
                ClickBanner();
                return;
            }
            
            // Within 24 hours of the last redirect, the close click runs the zone's configured
            // close action instead.
            _crosspromoBaseActions.BannerCloseClick(_currentBanner.CloseAction);
        }
    }
}
