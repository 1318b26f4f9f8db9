// Stand-in for Facebook Audience Network's RewardedVideoAd (the real SDK cannot run here): LoadAd
// loads on the next frame; Show logs the impression on the next frame, then the video completes and
// closes one frame later (closes only, when the host has the user close it before its end); Dispose
// stops every callback. Callbacks are settable members, as in the SDK.
using System;
using SdkStandIns;
using UnityEngine;

namespace AudienceNetwork
{
    public class RewardedVideoAd : IDisposable
    {
        private readonly SdkAd _ad = new SdkAd(oneLoadAtATime: false);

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
        public bool IsDisposed => _ad.Destroyed;

        /// <summary>Host: the user closes the shown video before its end, so it does not complete.</summary>
        public bool ClosedBeforeTheEnd { get; set; }

        public void Register(GameObject gameObject)
        {
            RegisteredGameObject = gameObject;
        }

        public void LoadAd()
        {
            _ad.Load(() => RewardedVideoAdDidLoad?.Invoke());
        }

        public bool IsValid()
        {
            return _ad.IsLoaded;
        }

        public bool Show()
        {
            return _ad.Show(
                () => RewardedVideoAdWillLogImpression?.Invoke(),
                () =>
                {
                    if (!ClosedBeforeTheEnd) RewardedVideoAdComplete?.Invoke();
                    RewardedVideoAdWillClose?.Invoke();
                    RewardedVideoAdDidClose?.Invoke();
                });
        }

        public void Dispose()
        {
            _ad.Destroy();
        }
    }
}
