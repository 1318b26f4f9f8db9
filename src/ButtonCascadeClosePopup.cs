/*
 * A button that clears the popup manager's stack first and then closes the current popup.
 */
using Zenject;

public class ButtonCascadeClosePopup : AbstractButton
{
    [Inject] private readonly PopupManager _popupManager;

    protected override void ButtonAction()
    {
        _popupManager.RemoveAllFromStack();
        _popupManager.ClosePopup();
    }
}
