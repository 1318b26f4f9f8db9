/*
 * Maps the Escape key, polled every frame, to a back action. It closes a popup if any is open,
 * otherwise simulates a click on the back button, otherwise on the close-app button. Key presses
 * are ignored while the level changer's loading screen is shown, which it tracks through two
 * events subscribed in Initialize.
 */
using System;
using UnityEngine;
using Zenject;

public class BackButtonController : IInitializable, IDisposable, ITickable
{
    [Inject]
    protected LevelChanger _levelChanger;
    [Inject]
    protected PopupManager _popupManager;

    /// <summary>
    /// Optional injection: stays null when the installer bound no button under this id.
    /// </summary>
    [Inject(Id = "BackButton", Optional = true)]
    protected tk2dUIItem _backButton;
    [Inject(Id = "CloseAppButton", Optional = true)]
    protected tk2dUIItem _closeAppButton;

    /// <summary>
    /// Set between the loading screen's show and hide events and protected so subclasses can read
    /// it.
    /// </summary>
    protected bool _isSceneLoading;

    public virtual void Initialize()
    {
        _levelChanger.OnLoadScreenShow += OnStartLoadScene;
        _levelChanger.OnLoadScreenHide += OnEndLoadScene;
    }

    public virtual void Dispose()
    {
        _levelChanger.OnLoadScreenShow -= OnStartLoadScene;
        _levelChanger.OnLoadScreenHide -= OnEndLoadScene;
    }

    public void Tick()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
            OnBackButtonPressed();
    }

    private void OnStartLoadScene()
    {
        _isSceneLoading = true;
    }

    private void OnEndLoadScene()
    {
        _isSceneLoading = false;
    }

    /// <summary>
    /// Popups take priority over both buttons, and the close-app button is used only when there is
    /// no back button.
    /// </summary>
    protected virtual void OnBackButtonPressed()
    {
        if (_isSceneLoading)
            return;

        if (_popupManager.IsAnyPopupsOpened)
            _popupManager.ClosePopup(null);
        else if (_backButton != null)
            _backButton.SimulateClick();
        else if (_closeAppButton != null)
            _closeAppButton.SimulateClick();
    }
}
