/*
 * A button whose click asks the injected PopupManager to show the pop-up set in _popupId.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PopupOpenButton : AbstractButton
{
    [Inject] private readonly PopupManager _popupManager;
    [SerializeField] private PopupId _popupId;

    protected override void ButtonAction() => _popupManager.ShowPopup(_popupId);
}
