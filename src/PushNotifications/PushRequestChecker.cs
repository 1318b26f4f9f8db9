/*
 * Decides whether to show the push-permission request. It returns true only while the push
 * controller reports itself unavailable and the prefs flag is still unset. It then sets the flag,
 * so later checks return false.
 */
using Common.Utils;
using UnityEngine;
using Zenject;

namespace PushNotifications
{
    public class PushRequestChecker : IPushRequestChecker
    {
        private const string IsPopupShowPrefsName = "PUSH_REQUEST_SHOWED";
        
        [Inject] private readonly PushController _pushController;
        private SerializedPrefsBool _isShowed;
        /// <summary>
        /// The prefs wrapper is created on first use and then reused.
        /// </summary>
        protected SerializedPrefsBool IsShowed { get { return _isShowed ?? (_isShowed = new SerializedPrefsBool(IsPopupShowPrefsName, false)); } }

        public virtual bool CheckPushRequest()
        {
            if (!_pushController.IsAvailable && !IsShowed.Value)
            {
                IsShowed.Value = true;
                return true;
            }

            return false;
        }
    }
}
