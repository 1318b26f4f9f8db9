/*
 * Presents cross-promo interstitials through the shared native ads view, treating one as ready
 * only when there is an internet connection and the controller has one loaded.
 */
using Zenject;
using UnityEngine;
using Advertisment.Mediation.Crosspromo;
using Advertisment.Mediation.Data;

namespace Advertisment.Mediation.Adapters.Crosspromo
{
    public class CrosspromoInterstitialZone : AbstractAdsZone<CrosspromoAdapter>, IInterstitialZone
    {
        [Inject]
        private readonly IInternetConnection _internetConnection;
        [Inject]
        private readonly CrosspromoContoller _crosspromoContoller;
        [Inject]
        private readonly MediationNativeAdsView _nativeAdsView;

        public CrosspromoInterstitialZone(MediationZoneData zoneData) : base(zoneData)
        {
        }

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
                return _internetConnection.IsInternetExists && _crosspromoContoller.IsInterstitialLoaded;
            }
        }

        public override void Load()
        {

        }

        public void Show(string tag)
        {
            if (IsLoaded == false) return;

            // The cast gives the lambda a delegate type so it can be passed as an object argument;
            // when the view invokes it, Closed is reported for this zone.
            _nativeAdsView.Show(AdType, MediationNetwork.Crosspromo, (System.Action)(() => _adapter.Closed(ZoneData, AdType)));
            // Showed is reported straight after the view is opened, not on an SDK callback.
            _adapter.Showed(ZoneData, AdType);
        }
    }
}
