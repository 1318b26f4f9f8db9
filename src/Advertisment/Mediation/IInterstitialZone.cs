/*
 * An interstitial placement, shown with a tag and loaded through IAdsZone.
 */
namespace Advertisment.Mediation
{
    public interface IInterstitialZone : IAdsZone
    {
        void Show(string tag);
    }
}
