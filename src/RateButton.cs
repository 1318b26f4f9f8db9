/*
 * A button that runs an internet check and calls RateController.RateNow only from the success
 * callback.
 */
using UnityEngine;
using Zenject;

public class RateButton : AbstractButton
{
    [Inject] private IInternetConnection _internetConnection;
    [Inject] private RateController _rateController;
    protected override void ButtonAction()
    {
        Debug.Log("rate button pressed");
        _internetConnection.CheckConnection(() =>
        {
            _rateController.RateNow();
        }, null, LostInternetMessage.transition);
    }

}
