/*
 * Fixed AdMob settings: an app key, a banner size chosen by device type, and a bottom banner
 * position.
 */
using GoogleMobileAds.Api;

namespace Advertisment.Mediation.Adapters.AdMob
{
    public static class AdMobAdapterSettings
    {
        public static string ApiKey => "ADMOB_APP_ID_PLACEHOLDER";

        /// <summary>
        /// Phones get the standard banner; every other device type gets a leaderboard.
        /// </summary>
        public static AdSize AdSize => DeviceInfo.DeviceType == DeviceType.phone ? AdSize.Banner : AdSize.Leaderboard;

        public static AdPosition AdPosition => AdPosition.Bottom;
    }
}
