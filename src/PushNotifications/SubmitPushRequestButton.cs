/*
 * Confirm button of the push request popup: it reports acceptance to the push controller, then
 * closes the current popup.
 */
using UnityEngine;
using Zenject;

namespace PushNotifications
{
    public class SubmitPushRequestButton : AbstractButton
    {
        [Inject]
        private readonly PopupManager _popupManager;
        [Inject]
        private readonly PushController _pushController;

        protected override void ButtonAction()
        {
            _pushController.PushRequestConfirm();
            _popupManager.ClosePopup(null);
        }
    }
}
