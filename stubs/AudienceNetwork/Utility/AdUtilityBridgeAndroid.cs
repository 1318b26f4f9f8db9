// Stand-in for Facebook Audience Network's layout-size bridge interface and its Android bridge (the
// real one asks the Android display; this one answers with the fixed metrics of a 1920x1080 phone at
// density 2). The project's own AdUtilityBridge (src/) implements the same interface; its factory
// returns this class as an IAdUtilityBridge.
namespace AudienceNetwork.Utility
{
    public interface IAdUtilityBridge
    {
        double deviceWidth();
        double deviceHeight();
        double width();
        double height();
        double convert(double deviceSize);
        void prepare();
    }

    public class AdUtilityBridgeAndroid : IAdUtilityBridge
    {
        private const double Density = 2;

        public double deviceWidth()
        {
            return 1920;
        }

        public double deviceHeight()
        {
            return 1080;
        }

        public double width()
        {
            return convert(deviceWidth());
        }

        public double height()
        {
            return convert(deviceHeight());
        }

        /// <summary>Device pixels to density-independent points.</summary>
        public double convert(double deviceSize)
        {
            return deviceSize / Density;
        }

        public void prepare()
        {
        }
    }
}
