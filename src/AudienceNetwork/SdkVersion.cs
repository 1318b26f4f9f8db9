/*
 * Reports a fixed SDK build string through a static property.
 */
namespace AudienceNetwork
{
    public class SdkVersion
    {

        public static string Build
        {
            get
            {
                return "5.1.2";
            }
        }
    }
}
