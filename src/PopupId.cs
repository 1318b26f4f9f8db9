/// <summary>
/// The popups PopupManager can show. Each id has an entry in Configs/PopupsConfig.json naming its
/// prefab. HeliPart uses (PopupId)15478 as "no popup", so no value may take that number.
/// </summary>
public enum PopupId
{
    /// <summary>Level complete (PopupWin). Also what PopupManager.LastPopupId reports when none is open.</summary>
    Win,

    /// <summary>A new helicopter part was earned (PopupNewHeliPart).</summary>
    NewHeliPart,

    /// <summary>A part that comes with the subscription (PopupLockedHeliPart).</summary>
    NewHeliBySubscribe,

    /// <summary>The full version offer (PopupFullVersion).</summary>
    FullVersion,

    /// <summary>Asks whether to allow reminder notifications.</summary>
    Push,

    /// <summary>Asks the user to rate the app (PopupRate).</summary>
    Rate,

    /// <summary>Praise after the helicopter wash.</summary>
    Congratulations,

    /// <summary>Shown when the parental check fails before leaving the app.</summary>
    PopupParentControlAge,

    /// <summary>Sound and other settings (PopupSettings).</summary>
    Settings,

    /// <summary>Language choice (PopupLanguages).</summary>
    Languages
}
