/*
 * Mediated interstitial ads: Show passes the tag to the loaded zone the base class picks and
 * records it as last shown. When no zone is loaded, it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advertisment.Mediation
{
    public class MediationInterstitial : AbstractMediationAds
    {
        protected override int LoadZonesCount => 3;

        public MediationInterstitial(List<IAdsZone> zones)
            : base(zones)
        {
        }

        public void Show(string tag)
        {
            Show(tag, GetAdsZone());
        }

        private void Show(string tag, IAdsZone zone)
        {
            if (zone == null)
                return;

            (zone as IInterstitialZone).Show(tag);
            SetLastAdsZone(zone);
        }
    }
}
