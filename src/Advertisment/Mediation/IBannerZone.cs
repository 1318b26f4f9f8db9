/*
 * A banner placement that can be shown and hidden once loaded.
 */
namespace Advertisment.Mediation
{
    public interface IBannerZone : IAdsZone
    {
        void Show();

        void Hide();
    }
}
