/*
 * Loads and shows one AppLovin interstitial zone by its zone id and listens to the AppLovin
 * adapter's shared OnLoad and OnClosed events. Because those events name only an ad type, a load
 * event counts for this zone only if the SDK reports an interstitial preloaded for its id, and a
 * close counts only if this zone started the show. After its own ad closes the zone preloads
 * again.
 */
using UnityEngine;
using Zenject;
using Advertisment.Mediation.Data;

namespace Advertisment.Mediation.Adapters.AppLovin
{
    public class AppLovinInterstitialZone : AbstractAdsZone<AppLovinAdapter>, IInterstitialZone
    {
        [Inject]
        private readonly AppLovinAdapter _appLovinAdapter;

        /// <summary>
        /// Guards Init so the adapter events are subscribed once, on the first Load.
        /// </summary>
        private bool _initiated;
        private bool _isShowed;
        /// <summary>
        /// Reset by each Load so the first matching load event after it reports Loaded once;
        /// repeats are ignored.
        /// </summary>
        private bool _isLoaded;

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
                if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) return false;

                return global::AppLovin.HasPreloadedInterstitial(ZoneData.ZoneId);
            }
        }

        public AppLovinInterstitialZone(MediationZoneData zoneData) : base(zoneData)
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
            // Off device nothing is subscribed or requested and IsLoaded stays false.
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) return;

            Init();

            _isLoaded = false;
            IsLoadingInProgress = true;
            global::AppLovin.PreloadInterstitial(ZoneData.ZoneId);
        }

        public void Show(string tag)
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) return;

            _isShowed = true;

            global::AppLovin.ShowInterstitialForZoneId(ZoneData.ZoneId);
        }

        private void LoadHandler(AdType adType)
        {
            if (adType != AdType.Interstitial || IsLoaded == false) return;

            if (_isLoaded == false)
            {
                _isLoaded = true;
                _adapter.Loaded(ZoneData, AdType);
            }

            IsLoadingInProgress = false;
        }

        private void ClosedHandler(AdType adType)
        {
            if (adType != AdType.Interstitial || _isShowed == false) return;

            Load();

            _isShowed = false;
        }
    }
}
