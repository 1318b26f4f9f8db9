// Stand-in for Facebook Audience Network's AdSettings, AdSize, AdPosition and callback delegates
// (the real SDK cannot run here).
using System.Collections.Generic;
using SdkStandIns;

namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeCallback();
    public delegate void FBAdViewBridgeErrorCallback(string error);
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);
    public delegate void FBRewardedVideoAdBridgeCallback();
    public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);
    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBNativeAdBridgeErrorCallback(string error);

    public enum AdSize
    {
        BANNER_HEIGHT_50,
        BANNER_HEIGHT_90,
        RECTANGLE_HEIGHT_250
    }

    public enum AdPosition
    {
        CUSTOM,
        TOP,
        BOTTOM
    }

    public static class AdSettings
    {
        private static readonly List<string> _testDevices = new List<string>();

        static AdSettings()
        {
            SdkFrames.OnReset(() =>
            {
                _testDevices.Clear();
                IsChildDirected = false;
            });
        }

        /// <summary>Host view of the settings the game made.</summary>
        public static bool IsChildDirected { get; private set; }
        public static IReadOnlyList<string> TestDevices => _testDevices;

        /// <summary>
        /// This stub only records the flag; the real SDK passes it on to its native ad settings.
        /// </summary>
        public static void SetIsChildDirected(bool childDirected)
        {
            IsChildDirected = childDirected;
        }

        public static void AddTestDevice(string deviceIdHash)
        {
            _testDevices.Add(deviceIdHash);
        }
    }
}
