/*
 * Unity Ads adapter. On Awake it starts Unity Monetization with the configured game id, in test
 * mode when the mediation behavior is.
 */
using UnityEngine.Monetization;

namespace Advertisment.Mediation.Adapters.UnityAds
{
    public class UnityAdsAdapter : AbstractMediationNetworkAdapter
    {
        public override MediationNetwork Network => MediationNetwork.UnityAds;
        
        public void Awake()
        {
            Monetization.Initialize(UnityAdsAdapterSettings.ApiKey, _mediationAdBehavior.IsTestMode);
        }
    }
}
