using UnityEngine;

namespace Advertisment.Mediation.Adapters.AppLovin
{
    public static class AppLovinAdapterSettings
    {
        /// <summary>
        /// A large negative value puts the banner far off-screen, keeping it out of view.
        /// </summary>
        public static float BannerHorizontalPosition
        {
            get
            {
                //https://dash.applovin.com/documentation/mediation/unity/banner-mrec-ads
                //The banner may still be off-screen during auto-refresh because the API to get the banner's position is not asynchronous. 
                //In this case, AppLovin will place the banner in the Center-Bottom. 
                //To pre-empt this, SetBannerBackgroundColor to a neutral RBG. 

                return -10000f;
            }
        }
        /// <summary>
        /// Works with the horizontal value to keep the banner off-screen.
        /// </summary>
        public static float BannerVerticalPosition
        {
            get
            {
                //https://dash.applovin.com/documentation/mediation/unity/banner-mrec-ads
                return -50000f;
            }
        }
    }
}
