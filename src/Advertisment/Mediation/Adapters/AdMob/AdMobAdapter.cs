/*
 * Initializes the AdMob SDK when the adapter wakes and builds the ad request that every AdMob zone
 * passes to its LoadAd call. Requests are limited to PG content with a game keyword, and in test
 * mode a fixed set of test devices is added.
 */
using GoogleMobileAds.Api;
using UnityEngine;

namespace Advertisment.Mediation.Adapters.AdMob
{
    public class AdMobAdapter : AbstractMediationNetworkAdapter
    {
        public override MediationNetwork Network
        {
            get
            {
                return MediationNetwork.AdMob;
            }
        }

        private void Awake()
        {
            MobileAds.SetiOSAppPauseOnBackground(true);
            MobileAds.Initialize(AdMobAdapterSettings.ApiKey);
        }

        public AdRequest CreateAdRequest()
        {
            AdRequest.Builder adRequestBuilder = new AdRequest.Builder().
            AddExtra("max_ad_content_rating", "PG").
            AddKeyword("game");

            // Test devices are added only when the mediation behaviour is in test mode; a fresh
            // builder is made on every call, so nothing carries over between requests.
            if (_mediationAdBehavior.IsTestMode)
            {
                adRequestBuilder.AddTestDevice("SIMULATOR").
                    AddTestDevice("8B43F7D6783DD7463E8AB9D027FC717B"). //HTC one 
                    AddTestDevice("45CDD992858C61AB58A85646FE41CF1B"). //Samsung S7
                    AddTestDevice("58483FAB236EDC141FBDEC960659F2AB") //iPhone
                    ;
            }

            return adRequestBuilder.Build();
        }
    }
}
