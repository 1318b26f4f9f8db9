/*
 * On press, shows a native dialog with localized title, body and yes/no labels. Yes quits the
 * application, while No clears the flag that stops a second dialog from opening while one is up.
 */
using Localization;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class CloseAppButton : AbstractButton
{
    [Inject]
    private readonly ILocalizationController _localizationController;
    [Inject]
    private readonly ISystemDialogService _systemDialogService;

    private bool _isShowed;
    /// <summary>
    /// Builds a new dialog on every read, so texts reflect the current language. CloseApp is also
    /// passed as the dialog's last callback, so that path quits as well.
    /// </summary>
    private MobileSystemDialog CloseAppDialog
    {
        get
        {
            return new MobileSystemDialog(
                _localizationController.GetText("Common.Allert.Attention"),
                _localizationController.GetText("Common.Allert.CloseApp.Body"),
                new List<MobileSystemDialogButton>()
                {
                    new MobileSystemDialogButton(_localizationController.GetText("Common.Allert.CloseApp.Yes"), CloseApp),
                    new MobileSystemDialogButton(_localizationController.GetText("Common.Allert.CloseApp.No"), ClosePopup),
                },
                CloseApp);
        }
    }

    protected override void ButtonAction()
    {
        // Repeated presses while the dialog is up do nothing. Only the No button resets the flag.
        if (_isShowed) return;
        _isShowed = true;
        _systemDialogService.Show(CloseAppDialog);
    }

    private void CloseApp()
    {
        Application.Quit();
    }

    private void ClosePopup()
    {
        _isShowed = false;
    }
}
