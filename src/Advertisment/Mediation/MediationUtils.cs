/*
 * Builds the request addresses for mediation and cross-promo data from the app identifier, a debug
 * path segment and a platform name, and sets the request timeout.
 */
using UnityEngine;

namespace Advertisment.Mediation
{
    public static class MediationUtils
    {
        private const string MediationUrlFormat = "https://ads-server.example/MediationAds/{0}{1}/Data/{2}.Ads.{0}.json";
        private const string CrosspromoUrlFormat = "https://ads-server.example/MediationAds/{0}{1}/Data/{2}.Crosspromo.{0}.json";

        /// <summary>
        /// Seconds before a mediation or cross-promo request gives up.
        /// </summary>
        public const int RequestTimeout = 5;

        /// <summary>
        /// Always the name of the Android enum value, whatever platform the app is running on.
        /// </summary>
        public static string PlatformName => RuntimePlatform.Android.ToString();
        private static string DebugPath => string.Empty;

        /// <summary>
        /// The format fills {0} with the app identifier, {1} with DebugPath and {2} with
        /// PlatformName; the identifier appears twice in the path.
        /// </summary>
        public static string MediationUrl => string.Format(MediationUrlFormat, Application.identifier, DebugPath, PlatformName);
        public static string CrosspromoUrl => string.Format(CrosspromoUrlFormat, Application.identifier, DebugPath, PlatformName);
    }
}
