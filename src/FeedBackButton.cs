/*
 * Sends feedback by mail. After an internet check succeeds, it opens a mail template with the
 * controller's subject and the text typed into the letter body, then closes the popup.
 */
using TMPro;
using UnityEngine;
using Zenject;

public class FeedBackButton : AbstractButton
{
    [Inject] private readonly PopupManager _popupManager;
    [Inject] private readonly IInternetConnection _internetConnection;
    [Inject] private readonly FeedbackController _feedbackController;

    [SerializeField] private TextMeshPro _textLetterBody;
    
    protected override void ButtonAction()
    {
        // ClosePopup sits only in the success callback, so the popup stays open unless the
        // connection check passes.
        _internetConnection.CheckConnection(
            () => { InternetSuccesses(); 
                _popupManager.ClosePopup();}
            , null, LostInternetMessage.transition);
    }

    private void InternetSuccesses()
    {
        _feedbackController.OpenMailTemplate("support@studio.example", _feedbackController.GetFeedbackSubject(), _textLetterBody.text);
    }
}
