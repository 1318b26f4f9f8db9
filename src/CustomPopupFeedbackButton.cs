/*
 * Feedback button that shows an inspector-chosen popup when the connection check fails, passing
 * LostInternetMessage.none. Success still opens the mail through the base class.
 */
using UnityEngine;
using Zenject;

public class CustomPopupFeedbackButton : BaseFeedbackButon
{
    [Inject] private readonly PopupManager _popupManager;
    /// <summary>
    /// Has its own injected field because the base class's field is private.
    /// </summary>
    [Inject] private readonly IInternetConnection _internetConnection;
    
    [SerializeField] private PopupId _customLostInternetPopupId;
    
    protected override void ButtonAction()
    {
        _internetConnection.CheckConnection(InternetSuccesses,
            () =>
            {
                _popupManager.ShowPopup(_customLostInternetPopupId);
            },
            LostInternetMessage.none);
    }
}
