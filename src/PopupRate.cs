/*
 * A rating window with two pages: the rate page shown first, and a feedback page. Smile buttons
 * call Rate with a score. A score of four or more checks the internet connection, then closes the
 * popup and calls RateController.RateNow. Lower scores switch to the feedback page in place.
 * Closing asks for confirmation through a system dialog, and only the Yes button closes the popup.
 */
using Localization;
using UnityEngine;
using Zenject;

public class PopupRate : PopupScreenWindow
{
    [Inject] private readonly ILocalizationController _localizationController;
    [Inject] private readonly PopupManager _popupManager;
    [Inject] private readonly RateController _rateController;
    [Inject] private readonly FeedbackController _feedbackController;
    [Inject] private readonly IInternetConnection _internetConnection;
    [Inject] private readonly ISystemDialogService _systemDialogService;

    [SerializeField] private GameObject _pageRate;
    [SerializeField] private GameObject _pageFeedBack;

    protected override void Awake()
    {
        base.Awake();
        _pageRate.SetActive(true);
        _pageFeedBack.SetActive(false);
    }

    public void Rate(int power)
    {
        // For example, 5 and 4 go to rating, while 3 and below go to the feedback page.
        if (power >= 4)
        {
            _internetConnection.CheckConnection(() =>
            {
                _popupManager.ClosePopup();
                _rateController.RateNow();
            }, null, LostInternetMessage.transition);
        }
        else
        {
            _pageRate.SetActive(false);
            _pageFeedBack.SetActive(true);
        }
    }

    public void CloseButtonClick()
    {
        // The No button has no callback, so choosing it leaves the popup open.
        _systemDialogService.Show(new MobileSystemDialog(
            _localizationController.GetText("Common.Allert.Attention"),
            _localizationController.GetText("Popup.Rate.Closing"),
            new System.Collections.Generic.List<MobileSystemDialogButton>()
            {
                new(_localizationController.GetText("Common.No")),
                new(_localizationController.GetText("Common.Yes"),
                    () =>
                    {
                        _popupManager.ClosePopup();
                    })
            }
        ));
    }
}
