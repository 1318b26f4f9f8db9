/*
 * Mediated rewarded ads, loading up to two zones at once: Show passes the tag to the loaded zone
 * the base class picks and records it. When none is loaded, it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advertisment.Mediation
{
    public class MediationReward : AbstractMediationAds
    {
        protected override int LoadZonesCount => 2;

        public MediationReward(List<IAdsZone> zones)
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

            (zone as IRewardZone).Show(tag);
            SetLastAdsZone(zone);
        }
    }
}
