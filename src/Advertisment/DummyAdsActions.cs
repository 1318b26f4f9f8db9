/*
 * Click handlers for dummy banner and interstitial ads, each gated on Consts.IsDummyEnabled.
 */
namespace Advertisment
{
    public class DummyAdsActions
    {
        public void BannerClick()
        {
            if (!Consts.IsDummyEnabled)
                return;
        }

        public void InterstitialClick()
        {
            if (!Consts.IsDummyEnabled)
                return;
        }
    }
}
