// Stand-in for Facebook Audience Network's RewardedVideoAd (the real SDK cannot run here): LoadAd
// loads on the next frame; Show logs the impression on the next frame, then the video completes and
// closes one frame later; Dispose stops every callback. Callbacks are settable members, as in the SDK.
using System;
using SdkStandIns;
using UnityEngine;

namespace AudienceNetwork
{
    public class RewardedVideoAd : IDisposable
    {
        private bool _disposed;
        private bool _loaded;
        private bool _showing;

        public RewardedVideoAd(string placementId)
        {
            PlacementId = placementId;
        }

        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdWillLogImpression { get; set; }
        public FBRewardedVideoAdBridgeErrorCallback RewardedVideoAdDidFailWithError { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClick { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdComplete { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdWillClose { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClose { get; set; }

        public string PlacementId { get; }
        public GameObject RegisteredGameObject { get; private set; }
        public bool IsDisposed => _disposed;

        public void Register(GameObject gameObject)
        {
            RegisteredGameObject = gameObject;
        }

        public void LoadAd()
        {
            if (_disposed) return;

            SdkFrames.After(1, () =>
            {
                if (_disposed) return;
                _loaded = true;
                RewardedVideoAdDidLoad?.Invoke();
            });
        }

        public bool IsValid()
        {
            return _loaded && !_disposed;
        }

        public bool Show()
        {
            if (_disposed || !_loaded || _showing) return false;

            _loaded = false;
            _showing = true;
            SdkFrames.After(1, () =>
            {
                if (_disposed) return;
                RewardedVideoAdWillLogImpression?.Invoke();
                SdkFrames.After(1, () =>
                {
                    _showing = false;
                    if (_disposed) return;
                    RewardedVideoAdComplete?.Invoke();
                    RewardedVideoAdWillClose?.Invoke();
                    RewardedVideoAdDidClose?.Invoke();
                });
            });
            return true;
        }

        public void Dispose()
        {
            _disposed = true;
            _loaded = false;
        }
    }
}
