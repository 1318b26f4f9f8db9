/*
 * Exposes cross-promo banners as a mediation banner zone whose readiness comes entirely from
 * CrosspromoContoller; showing and hiding are delegated to the shared native ads view under the
 * Crosspromo network.
 */
using Zenject;
using UnityEngine;
using Advertisment.Mediation.Crosspromo;
using Advertisment.Mediation.Data;

namespace Advertisment.Mediation.Adapters.Crosspromo
{
    public class CrosspromoBannerZone : AbstractAdsZone<CrosspromoAdapter>, IBannerZone
    {
        [Inject]
        private readonly CrosspromoContoller _crosspromoContoller;
        [Inject]
        private readonly MediationNativeAdsView _nativeAdsView;

        public CrosspromoBannerZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

        public override AdType AdType
        {
            get
            {
                return AdType.Banner;
            }
        }
        public override bool IsLoaded
        {
            get
            {
                return _crosspromoContoller.IsBannerLoaded;
            }
        }

        public override void Load()
        {

        }

        public void Show()
        {
            // Show does nothing until the controller reports a banner loaded.
            if (IsLoaded == false) return;

            _nativeAdsView.Show(AdType, MediationNetwork.Crosspromo);
        }

        public void Hide()
        {
            // Hide goes to the view without a readiness check.
            _nativeAdsView.Hide(AdType);
        }
    }
}
