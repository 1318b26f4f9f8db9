using System;
using System.Collections.Generic;
using Localization;
using UnityEngine;
using Zenject;

/// <summary>
/// Uses the device's reachability. When offline, the dialog messages (transition, watchAds, Dialog)
/// show a system dialog with localized texts; none, Tip and Silence show nothing here.
/// </summary>
public class InternetConnection : IInternetConnection
{
    private const string TitleKey = "Common.Allert.Attention";
    private const string OkKey = "Common.Ok";

    [Inject] private readonly ISystemDialogService _systemDialogService;
    [Inject] private readonly ILocalizationController _localizationController;

    public bool IsInternetExists
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public void CheckConnection(Action onSuccess, Action onFailed = null, LostInternetMessage message = default(LostInternetMessage))
    {
        if (IsInternetExists)
        {
            onSuccess?.Invoke();
            return;
        }

        ShowLostInternetMessage(message);
        onFailed?.Invoke();
    }

    private void ShowLostInternetMessage(LostInternetMessage message)
    {
        var bodyKey = GetDialogBodyKey(message);
        if (bodyKey == null)
        {
            return;
        }

        _systemDialogService.Show(new MobileSystemDialog(
            _localizationController.GetText(TitleKey),
            _localizationController.GetText(bodyKey),
            new List<MobileSystemDialogButton> { new MobileSystemDialogButton(_localizationController.GetText(OkKey)) }));
    }

    /// <summary>
    /// The text key of the dialog body, or null for the messages that show no dialog.
    /// </summary>
    private static string GetDialogBodyKey(LostInternetMessage message)
    {
        switch (message)
        {
            case LostInternetMessage.transition:
                return "Common.Internet.Lost.Transition";
            case LostInternetMessage.watchAds:
                return "Common.Internet.Lost.WatchAds";
            case LostInternetMessage.Dialog:
                return "Common.Internet.Lost.Dialog";
            default:
                return null;
        }
    }
}
