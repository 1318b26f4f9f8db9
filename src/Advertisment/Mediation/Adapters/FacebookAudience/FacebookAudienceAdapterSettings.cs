/*
 * Fixed Audience Network banner settings: a native banner type, the BANNER_HEIGHT_50 size and
 * bottom position, plus a list of test device identifiers.
 */
using System.Collections.Generic;
using AudienceNetwork;

namespace Advertisment.Mediation.Adapters.FacebookAudience
{
    public static class FacebookAudienceAdapterSettings
    {
        public static FacebookAudienceBannerType BannerType
        {
            get
            {
                return FacebookAudienceBannerType.NativeBanner;
            }
        }
        public static AdSize BannerSize
        {
            get
            {
                return AdSize.BANNER_HEIGHT_50;
            }
        }
        public static AdPosition BannerPosition
        {
            get
            {
                return AdPosition.BOTTOM;
            }
        }

        /// <summary>
        /// A mutable public static list, so any code can change it at runtime and the change is
        /// seen everywhere.
        /// </summary>
        public static List<string> TestDevices = new List<string>
        {
            {"62c1fd4e-37a3-4971-b338-4f7bba1f56b4"},
            {"52539984-8afb-4670-ab99-8f4376d9d27f"}
        };
    }
}
