/*
 * Yandex Mobile Ads adapter. CreateAdRequest builds a default AdRequest with no extra parameters
 * for each zone load.
 */
using YandexMobileAds;
using YandexMobileAds.Base;

namespace Advertisment.Mediation.Adapters.Yandex
{
    public class YandexAdapter : AbstractMediationNetworkAdapter
    {
        public override MediationNetwork Network => MediationNetwork.Yandex;

        public AdRequest CreateAdRequest()
        {
            return new AdRequest.Builder()
                .Build();
        }
    }
}
