// Stand-in for the AppLovin SDK's global AppLovin class (the real SDK cannot run here): it preloads
// an interstitial or rewarded ad per zone on the next frame and reports its events, as the SDK does,
// with SendMessage("onAppLovinEventReceived", "<EVENT>") to the GameObject named in
// SetUnityAdListener: LOADEDINTER / LOADEDREWARDED, then on show DISPLAYEDINTER / DISPLAYEDREWARDED,
// for a rewarded ad REWARDAPPROVED, and a frame later HIDDENINTER / HIDDENREWARDED. Showing a zone with
// nothing loaded reports DISPLAYFAILEDINTER / DISPLAYFAILEDREWARDED.
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

public static class AppLovin
{
    private const string ListenerMethod = "onAppLovinEventReceived";

    private static readonly HashSet<string> _interstitials = new HashSet<string>();
    private static readonly HashSet<string> _rewarded = new HashSet<string>();
    private static readonly List<string> _sentEvents = new List<string>();

    static AppLovin()
    {
        SdkFrames.OnReset(() =>
        {
            _interstitials.Clear();
            _rewarded.Clear();
            _sentEvents.Clear();
            SdkKey = null;
            IsInitialized = false;
            TestAdsEnabled = null;
            ListenerName = null;
            HasUserConsent = null;
            IsAgeRestrictedUser = null;
        });
    }

    /// <summary>Host view of the settings the game made and of the events sent to the listener.</summary>
    public static string SdkKey { get; private set; }
    public static bool IsInitialized { get; private set; }
    public static string TestAdsEnabled { get; private set; }
    public static string ListenerName { get; private set; }
    public static string HasUserConsent { get; private set; }
    public static string IsAgeRestrictedUser { get; private set; }
    public static IReadOnlyList<string> SentEvents => _sentEvents;

    public static void SetSdkKey(string sdkKey)
    {
        SdkKey = sdkKey;
    }

    public static void InitializeSdk()
    {
        IsInitialized = true;
    }

    public static void SetTestAdsEnabled(string enabled)
    {
        TestAdsEnabled = enabled;
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        ListenerName = gameObjectName;
    }

    public static void SetHasUserConsent(string hasUserConsent)
    {
        HasUserConsent = hasUserConsent;
    }

    public static void SetIsAgeRestrictedUser(string isAgeRestrictedUser)
    {
        IsAgeRestrictedUser = isAgeRestrictedUser;
    }

    public static void PreloadInterstitial(string zoneId)
    {
        Load(_interstitials, zoneId, "LOADEDINTER");
    }

    public static bool HasPreloadedInterstitial(string zoneId)
    {
        return _interstitials.Contains(zoneId ?? string.Empty);
    }

    public static void ShowInterstitialForZoneId(string zoneId)
    {
        Show(_interstitials, zoneId, "INTER", false);
    }

    public static void LoadRewardedInterstitial(string zoneId)
    {
        Load(_rewarded, zoneId, "LOADEDREWARDED");
    }

    public static bool IsIncentInterstitialReady(string zoneId)
    {
        return _rewarded.Contains(zoneId ?? string.Empty);
    }

    public static void ShowRewardedInterstitialForZoneId(string zoneId)
    {
        Show(_rewarded, zoneId, "REWARDED", true);
    }

    private static void Load(HashSet<string> cache, string zoneId, string loadedEvent)
    {
        string key = zoneId ?? string.Empty;
        SdkFrames.After(1, () =>
        {
            cache.Add(key);
            Send(loadedEvent);
        });
    }

    private static void Show(HashSet<string> cache, string zoneId, string typeName, bool rewarded)
    {
        string key = zoneId ?? string.Empty;
        if (!cache.Remove(key))
        {
            SdkFrames.After(1, () => Send("DISPLAYFAILED" + typeName));
            return;
        }

        SdkFrames.After(1, () =>
        {
            Send("DISPLAYED" + typeName);
            SdkFrames.After(1, () =>
            {
                if (rewarded) Send("REWARDAPPROVED");
                Send("HIDDEN" + typeName);
            });
        });
    }

    private static void Send(string eventName)
    {
        _sentEvents.Add(eventName);
        if (string.IsNullOrEmpty(ListenerName)) return;

        var listener = GameObject.Find(ListenerName);
        if (listener != null)
        {
            listener.SendMessage(ListenerMethod, eventName);
        }
    }
}
