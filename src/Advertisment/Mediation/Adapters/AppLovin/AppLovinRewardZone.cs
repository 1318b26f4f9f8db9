/*
 * Manages one AppLovin rewarded zone: Load subscribes once to the adapter's OnLoad and OnClosed
 * events and asks the SDK to load a rewarded ad for the zone id, and Show displays it. The shared
 * events carry only an ad type, so a load event is accepted only when the SDK says this zone's
 * rewarded ad is ready, and a close only when this zone was the one shown. Rewards are reported by
 * the adapter, not by this zone.
 */
using UnityEngine;
using Zenject;
using Advertisment.Mediation.Data;

namespace Advertisment.Mediation.Adapters.AppLovin
{
    public class AppLovinRewardZone : AbstractAdsZone<AppLovinAdapter>, IRewardZone
    {
        [Inject]
        private readonly AppLovinAdapter _appLovinAdapter;

        private bool _initiated;
        /// <summary>
        /// Set by Show and cleared once the matching close has triggered a reload.
        /// </summary>
        private bool _isShowed;
        private bool _isLoaded;

        public override AdType AdType
        {
            get
            {
                return AdType.Rewarded;
            }
        }
        public override bool IsLoaded
        {
            get
            {
                if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) return false;

                return global::AppLovin.IsIncentInterstitialReady(ZoneData.ZoneId);
            }
        }

        public AppLovinRewardZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        private void Init()
        {
            if (_initiated) return;

            _initiated = true;

            _appLovinAdapter.OnLoad += LoadHandler;
            _appLovinAdapter.OnClosed += ClosedHandler;
        }

        public override void Load()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) return;

            Init();

            _isLoaded = false;
            IsLoadingInProgress = true;
            global::AppLovin.LoadRewardedInterstitial(ZoneData.ZoneId);
        }

        public void Show(string tag)
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) return;

            _isShowed = true;

            global::AppLovin.ShowRewardedInterstitialForZoneId(ZoneData.ZoneId);
        }

        private void LoadHandler(AdType adType)
        {
            if (adType != AdType.Rewarded || IsLoaded == false) return;

            if (_isLoaded == false)
            {
                _isLoaded = true;
                _adapter.Loaded(ZoneData, AdType);
            }

            // Cleared even when Loaded was already reported, so a repeated event leaves the zone
            // idle.
            IsLoadingInProgress = false;
        }

        private void ClosedHandler(AdType adType)
        {
            if (adType != AdType.Rewarded || _isShowed == false) return;

            // A close for a rewarded ad this zone did not show is stopped by the guard above, so
            // only this zone's closes trigger the reload.
            Load();

            _isShowed = false;
        }
    }
}
