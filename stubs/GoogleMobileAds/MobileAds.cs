// Stand-in for Google Mobile Ads' MobileAds (the real SDK cannot run here): it only remembers the
// settings it was given.
using SdkStandIns;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        static MobileAds()
        {
            SdkFrames.OnReset(() =>
            {
                AppId = null;
                IsInitialized = false;
                IOSAppPauseOnBackground = false;
            });
        }

        /// <summary>Host view: the app id given to Initialize.</summary>
        public static string AppId { get; private set; }
        public static bool IsInitialized { get; private set; }
        public static bool IOSAppPauseOnBackground { get; private set; }

        public static void Initialize(string appId)
        {
            AppId = appId;
            IsInitialized = true;
        }

        public static void SetiOSAppPauseOnBackground(bool pause)
        {
            IOSAppPauseOnBackground = pause;
        }
    }
}
