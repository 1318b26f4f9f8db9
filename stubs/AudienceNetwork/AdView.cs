// Stand-in for Facebook Audience Network's AdView banner (the real SDK cannot run here): LoadAd loads
// on the next frame; Show puts it on screen and logs the impression on the next frame; Dispose stops
// every callback. Callbacks are settable members, as in the SDK.
using System;
using SdkStandIns;
using UnityEngine;

namespace AudienceNetwork
{
    public class AdView : IDisposable
    {
        private readonly SdkAd _ad = new SdkAd(oneLoadAtATime: false);

        public AdView(string placementId, AdSize size)
        {
            PlacementId = placementId;
            Size = size;
        }

        public FBAdViewBridgeCallback AdViewDidLoad { get; set; }
        public FBAdViewBridgeCallback AdViewWillLogImpression { get; set; }
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError { get; set; }
        public FBAdViewBridgeCallback AdViewDidClick { get; set; }
        public FBAdViewBridgeCallback AdViewDidFinishClick { get; set; }

        public string PlacementId { get; }
        public AdSize Size { get; }
        public GameObject RegisteredGameObject { get; private set; }

        /// <summary>Host view: whether the banner is on screen.</summary>
        public bool IsVisible { get; private set; }
        public bool IsDisposed => _ad.Destroyed;

        public void Register(GameObject gameObject)
        {
            RegisteredGameObject = gameObject;
        }

        public void LoadAd()
        {
            _ad.Load(() => AdViewDidLoad?.Invoke());
        }

        public bool Show(AdPosition position)
        {
            if (!_ad.IsLoaded) return false;

            bool wasVisible = IsVisible;
            IsVisible = true;
            if (!wasVisible)
            {
                _ad.NextFrame(() =>
                {
                    if (IsVisible) AdViewWillLogImpression?.Invoke();
                });
            }
            return true;
        }

        public void Dispose()
        {
            _ad.Destroy();
            IsVisible = false;
        }
    }
}
