/*
 * On press, checks the internet connection first. Only when the check succeeds does it open a mail
 * template to a fixed recipient, with the subject and body taken from the injected
 * FeedbackController.
 */
using UnityEngine;
using Zenject;

public class BaseFeedbackButon : AbstractButton
{
    [Inject] private readonly FeedbackController _feedbackController;
    [Inject] private readonly IInternetConnection _internetConnection;
    
    protected override void ButtonAction()
    {
        // Passes null as the failure callback; subclasses override ButtonAction to supply one.
        _internetConnection.CheckConnection(InternetSuccesses, null, LostInternetMessage.transition);
    }

    protected void InternetSuccesses()
    {
        Transition();
    }

    protected void Transition()
    {
        _feedbackController.OpenMailTemplate("support@studio.example", 
            _feedbackController.GetFeedbackSubject(), 
            _feedbackController.GetFeedbackBody());
    }
}
