/*
 * Button whose press calls ClosePopup on the injected PopupManager.
 */
using UnityEngine;
using Zenject;

public class PopupCloseButton : AbstractButton
{
    [Inject] private readonly PopupManager _popupManager;

    protected override void ButtonAction()
    {
        _popupManager.ClosePopup();
    }
}
