/*
 * Holds the game id that UnityAdsAdapter passes to Monetization.Initialize.
 */
namespace Advertisment.Mediation.Adapters.UnityAds
{
    public static class UnityAdsAdapterSettings
    {
        public static string ApiKey => "YOUR_UNITY_ADS_GAME_ID";
    }
}
