// Stand-in for the receipt-key classes that Unity IAP's receipt obfuscator generates into a project
// (GooglePlayTangle, AppleTangle). The stand-ins hold NO key, so receipt validation stays in force:
// every receipt fails validation.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
