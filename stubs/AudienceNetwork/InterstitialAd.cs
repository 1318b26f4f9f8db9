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
        private readonly SdkAd _ad = new SdkAd(oneLoadAtATime: false);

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
        public bool IsDisposed => _ad.Destroyed;

        public void Register(GameObject gameObject)
        {
            RegisteredGameObject = gameObject;
        }

        public void LoadAd()
        {
            _ad.Load(() => InterstitialAdDidLoad?.Invoke());
        }

        public bool IsValid()
        {
            return _ad.IsLoaded;
        }

        public bool Show()
        {
            return _ad.Show(
                () => InterstitialAdWillLogImpression?.Invoke(),
                () =>
                {
                    InterstitialAdWillClose?.Invoke();
                    InterstitialAdDidClose?.Invoke();
                });
        }

        public void Dispose()
        {
            _ad.Destroy();
        }
    }
}
