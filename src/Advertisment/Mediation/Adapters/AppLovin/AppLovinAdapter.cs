/*
 * Starts the AppLovin SDK on iOS and Android and turns the string events the SDK sends to this
 * GameObject into mediation callbacks. Load events go out only as OnLoad for the AppLovin zones to
 * filter; hide events go out as OnClosed and also to the base Closed method. Load failures,
 * displays and reward approvals go only to the base adapter methods, with null zone data. Every
 * match is made on substrings of the event name, except the reward check.
 */
using UnityEngine;
using System;
using Zenject;

namespace Advertisment.Mediation.Adapters.AppLovin
{
    public class AppLovinAdapter : AbstractMediationNetworkAdapter
    {
        private const string Banner = "BANNER";
        private const string Interstitial = "INTER";
        private const string Rewarded = "REWARDED";

        /// <summary>
        /// Both events start with an empty handler so they can be raised without a null check.
        /// </summary>
        public event Action<AdType> OnLoad = (AdType adType) => { };
        public event Action<AdType> OnClosed = (AdType adType) => { };

        [Inject]
        private readonly IDebugService _debugService;
        [Inject]
        private readonly IAskForConsent _askForConsent;

        public override MediationNetwork Network
        {
            get
            {
                return MediationNetwork.AppLovin;
            }
        }

        private void Awake()
        {
            // On any other platform, including the editor, the SDK is never set up.
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) return;

            global::AppLovin.SetSdkKey(_mediationAdBehavior.MediationData.AdaptersData.AppLovinSdkKey);
            global::AppLovin.InitializeSdk();

            if (_mediationAdBehavior.IsTestMode)
            {
                global::AppLovin.SetTestAdsEnabled("true");
            }

            // Registers this GameObject's name as the listener, which is how the SDK reaches
            // onAppLovinEventReceived.
            global::AppLovin.SetUnityAdListener(gameObject.name);

            global::AppLovin.SetHasUserConsent(_askForConsent.ConsentResult.ToString());

            // Booleans are passed as strings; a user aged 15 gives "True", one aged 16 gives
            // "False".
            global::AppLovin.SetIsAgeRestrictedUser((_askForConsent.UserAge < 16).ToString());
        }

        private void onAppLovinEventReceived(string eventName)
        {
            _debugService.Log("DEBUG_ADS", $"AppLovin Event: {eventName}");

            // The interstitial and rewarded checks are independent, so a name containing both
            // markers fires both types.
            if (eventName.Contains("LOADED"))
            {
                if (eventName.Contains(AppLovinAdapter.Interstitial))
                {
                    OnLoad(AdType.Interstitial);
                }
                if (eventName.Contains(AppLovinAdapter.Rewarded))
                {
                    OnLoad(AdType.Rewarded);
                }
            }
            // Both substrings must be present, so a plain loaded event is not taken for a failure.
            if (eventName.Contains("LOAD") && eventName.Contains("FAILED"))
            {
                if (eventName.Contains(AppLovinAdapter.Interstitial))
                {
                    FailedLoad(null, AdType.Interstitial, string.Empty);
                }
                if (eventName.Contains(AppLovinAdapter.Rewarded))
                {
                    FailedLoad(null, AdType.Rewarded, string.Empty);
                }
            }
            if (eventName.Contains("DISPLAYED"))
            {
                if (eventName.Contains(AppLovinAdapter.Interstitial))
                {
                    Showed(null, AdType.Interstitial);
                }
                if (eventName.Contains(AppLovinAdapter.Rewarded))
                {
                    Showed(null, AdType.Rewarded);
                }
            }
            if (eventName.Contains("HIDDEN"))
            {
                if (eventName.Contains(AppLovinAdapter.Interstitial))
                {
                    OnClosed(AdType.Interstitial);

                    Closed(null, AdType.Interstitial);
                }
                if (eventName.Contains(AppLovinAdapter.Rewarded))
                {
                    OnClosed(AdType.Rewarded);

                    Closed(null, AdType.Rewarded);
                }
            }
            // Only an exact match rewards, unlike the substring tests above.
            if (eventName.Equals("REWARDAPPROVED"))
            {
                RewardRecieved(null, string.Empty);
            }
        }
    }
}
