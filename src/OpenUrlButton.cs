/*
 * On click, checks connectivity and then opens the serialized URL. When parental control is bound,
 * it decides between opening the URL and showing the parent-control age popup.
 */
using UnityEngine;
using Zenject;

public class OpenUrlButton : AbstractButton
{
    [Inject]
    private readonly IInternetConnection _internetConnection;

    [Inject]
    private readonly PopupManager _popupManager;

    [SerializeField]
    private string _url;

    [Inject(Optional = true)]
    private readonly IParentalControl _parentalControl;

    protected override void ButtonAction()
    {
        // By default both outcomes of the check lead to Transition; subclasses can override
        // ShowLostInternetMessage to react differently.
        _internetConnection.CheckConnection(Transition, ShowLostInternetMessage);
    }

    protected virtual void ShowLostInternetMessage()
    {
        Transition();
    }

    protected virtual void Transition()
    {
        // The parental control is optional, so without one the URL opens directly.
        if (_parentalControl is null)
        {
            Application.OpenURL(_url);
            return;
        }
        _parentalControl.ControlTransition(
            () => { Application.OpenURL(_url); },
            () => { _popupManager.ShowPopup(PopupId.PopupParentControlAge); }
        );
    }
}
