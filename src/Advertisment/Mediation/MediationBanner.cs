/*
 * Mediated banner ads: at most one banner zone is tracked as shown. Show hides that banner before
 * showing the zone the base class picks, preferring a zone other than the last one shown, and it
 * leaves nothing shown when no zone is loaded.
 */
using System.Collections.Generic;

namespace Advertisment.Mediation
{
    public class MediationBanner : AbstractMediationAds
    {
        protected override int LoadZonesCount => 3;
        public IBannerZone ShowedBannerZone { get; private set; }

        public MediationBanner(List<IAdsZone> zones)
            : base(zones)
        {
        }

        public void Show()
        {
            Hide();
            Show(GetAdsZone());
        }

        private void Show(IAdsZone zone)
        {
            if (zone == null)
                return;

            ShowedBannerZone = zone as IBannerZone;
            ShowedBannerZone.Show();
            SetLastAdsZone(zone);
        }

        public void Hide()
        {
            if (ShowedBannerZone == null)
                return;

            ShowedBannerZone.Hide();
            ShowedBannerZone = null;
        }
    }
}
