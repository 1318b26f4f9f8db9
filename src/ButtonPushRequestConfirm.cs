/*
 * A button that confirms the push-notification request through the push controller and then closes
 * the current popup.
 */
using PushNotifications;
using Zenject;

public class ButtonPushRequestConfirm : AbstractButton
{
    [Inject] private readonly PushController _pushController;
    [Inject] private readonly PopupManager _popupManager;
    
    protected override void ButtonAction()
    {
        _pushController.PushRequestConfirm();
        _popupManager.ClosePopup();
    }
}
