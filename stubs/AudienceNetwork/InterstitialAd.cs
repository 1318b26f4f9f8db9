// Stand-in for Facebook Audience Network's InterstitialAd (the real SDK cannot run here): LoadAd loads
// on the next frame; Show logs the impression on the next frame and closes one frame later; Dispose
// stops every callback. Callbacks are settable members, as in the SDK.
using System;
using SdkStandIns;
using UnityEngine;

namespace AudienceNetwork
{
    public class InterstitialAd : IDisposable
    {
        private bool _disposed;
        private bool _loaded;
        private bool _showing;

        public InterstitialAd(string placementId)
        {
            PlacementId = placementId;
        }

        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression { get; set; }
        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdDidClick { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdWillClose { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdDidClose { get; set; }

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
                InterstitialAdDidLoad?.Invoke();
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
                InterstitialAdWillLogImpression?.Invoke();
                SdkFrames.After(1, () =>
                {
                    _showing = false;
                    if (_disposed) return;
                    InterstitialAdWillClose?.Invoke();
                    InterstitialAdDidClose?.Invoke();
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
