using System.Collections.Generic;
using InAppPurchasing;
using Localization;
using ParentalControl;
using TMPro;
using UnityEngine;

/// <summary>
/// The popups of Configs/PopupsConfig that no one scene opens: the settings (sound switches, the
/// languages button, links, rate, feedback, restore, version and credits), the languages (a button
/// a supported language), congratulations and the numeric parental gate. Each has its close button.
/// </summary>
public static partial class GameScenes
{
    /// <summary>The pages the settings and the terms window link to (set in the editor; the publisher's site here).</summary>
    public const string PrivacyUrl = ServicesIds.PublisherURL + "privacy";
    public const string TermsUrl = ServicesIds.PublisherURL + "terms";

    static partial void RegisterPopups()
    {
        RegisterSettings();
        RegisterLanguages();
        Popup<PopupScreenWindow>(PopupId.Congratulations);
        RegisterParentalGate();
    }

    /// <summary>
    /// A popup prefab registered at its config path (kept if one is there), with its settings, its
    /// references filled and its close button: a PopupCloseButton, or an item that sends the
    /// popup's own closing message.
    /// </summary>
    public static T Popup<T>(PopupId id, PopupType type = PopupType.Window, string closeMessage = null) where T : AbstractPopupScreen
    {
        var path = "Popups/" + id;
        var registered = Resources.Load<GameObject>(path);
        if (registered != null)
        {
            return registered.GetComponent<T>();
        }

        var popup = Prefabs.Create<T>(id.ToString());
        var settings = new PopupScreenSettings();
        GameBoot.SetField(settings, "_popupType", type);
        GameBoot.SetField(popup, "_settings", settings);
        if (closeMessage == null)
        {
            AddCloseButton<PopupCloseButton>(popup);
        }
        else
        {
            var close = AddCloseButton<tk2dUIItem>(popup);
            close.ClickMessageTarget = popup.gameObject;
            close.ClickMessage = closeMessage;
        }

        EngineHost.RegisterResource(path, popup.gameObject);
        return popup;
    }

    /// <summary>The popup's close button (its serialized _closeButton).</summary>
    public static T AddCloseButton<T>(AbstractPopupScreen popup) where T : Component
    {
        var button = GameBoot.Add<T>("CloseButton", popup.transform);
        GameBoot.SetField(popup, "_closeButton", button.transform);
        return button;
    }

    /// <summary>The scene's own BackButtonInstaller with the buttons the back key presses (GameBoot gives every scene an empty one).</summary>
    public static void BindBackKey(Transform root, Component backButton, Component closeAppButton)
    {
        var installer = GameBoot.Add<BackButtonInstaller>("BackButtonInstaller", root);
        GameBoot.SetField(installer, "_backButton", backButton?.GetComponent<tk2dUIItem>());
        GameBoot.SetField(installer, "_closeAppButton", closeAppButton?.GetComponent<tk2dUIItem>());
    }

    /// <summary>A full-screen popup's panel: the element that scales in and out.</summary>
    private static Transform Panel(PopupScreenFullscreen popup)
    {
        var panel = GarageScene.Child("Panel", popup.transform, Vector3.zero);
        GameBoot.SetField(popup, "_elems", new List<Transform> { panel });
        return panel;
    }

    private static TextMeshPro Label(string key, Transform parent)
    {
        var text = GameBoot.Add<TextMeshPro>(key, parent);
        var label = text.gameObject.AddComponent<LocalizationLabel>();
        GameBoot.SetField(label, "_key", key);
        GameBoot.SetField(label, "_labels", new List<TMP_Text> { text });
        return text;
    }

    /// <summary>Objects shown for one state of a button and hidden for the other.</summary>
    private static List<GameObject> StateObject(string name, Component button) =>
        new List<GameObject> { GarageScene.Child(name, button.transform, Vector3.zero).gameObject };

    private static void RegisterSettings()
    {
        var popup = Popup<PopupSettings>(PopupId.Settings, PopupType.Full);
        var panel = Panel(popup);
        foreach (var group in new[] { SoundGroup.Sfx, SoundGroup.Music, SoundGroup.Voice })
        {
            var sound = GameBoot.Add<SwitchSoundGroupButton>("Switch" + group, panel);
            GameBoot.SetField(sound, "_groups", new List<SoundGroup> { group });
            GameBoot.SetField(sound, "_activatedSprite", StateObject("On", sound));
            GameBoot.SetField(sound, "_deactivatedSprite", StateObject("Off", sound));
        }

        GameBoot.SetField(GameBoot.Add<PopupOpenButton>("Languages", panel), "_popupId", PopupId.Languages);
        GameBoot.SetField(GameBoot.Add<OpenUrlButton>("Privacy", panel), "_url", PrivacyUrl);
        GameBoot.Add<PublisherButton>("Publisher", panel);
        GameBoot.Add<RateButton>("Rate", panel);
        GameBoot.Add<BaseFeedbackButon>("Feedback", panel);
        GameBoot.Add<InAppRestorePurchasesButton>("RestorePurchases", panel);

        // The credits that scroll: the app's name and the build version.
        var authors = GameBoot.GetField<Transform>(popup, "_authorsRoot");
        GameBoot.GetField<Transform>(popup, "_authorsEnd").SetParent(authors, false);
        var version = GameBoot.Add<BuildVersionLabel>("Version", authors);
        var versionText = version.gameObject.AddComponent<TextMeshPro>();
        GameBoot.SetField(version, "_textMesh", versionText);
        GameBoot.SetField(popup, "_textes", new List<TextMeshPro> { Label("Common.AppName", authors), versionText });
    }

    private static void RegisterLanguages()
    {
        var popup = Popup<PopupLanguages>(PopupId.Languages, PopupType.Full);
        var panel = Panel(popup);
        var languages = Common.Utils.FileManager.LoadFromResources<Localization.Data.LocalizationLanguagesSettingsData>(
            "Localization/LocalizationLanguagesSettings.json");
        foreach (var code in languages.SupportedLanguages)
        {
            var language = GameBoot.Add<LocalizationChangerButton>("Language_" + code, panel);
            GameBoot.SetField(language, "_localizationCode", code);
            GameBoot.SetField(language, "_activeStateObjects", StateObject("Active", language));
            GameBoot.SetField(language, "_inativeStateObjects", StateObject("Inactive", language));
        }

        GameBoot.Add<ButtonCascadeClosePopup>("CloseAll", panel);
    }

    /// <summary>The numeric gate: the question, a key a digit and the button that goes on once the right digits are picked.</summary>
    private static void RegisterParentalGate()
    {
        var popup = Popup<PopupScreenWindow>(PopupId.PopupParentControlAge);
        var window = GameBoot.GetField<Transform>(popup, "_window");
        var question = GameBoot.Add<ParentalControlQuestionLabel>("Question", window);
        GameBoot.SetField(question, "_label", question.gameObject.AddComponent<TextMeshPro>());
        for (var digit = 0; digit < 10; digit++)
        {
            var key = GameBoot.Add<NumericParentalControlButton>(digit.ToString(), window);
            GameBoot.SetField(key, "_number", digit);
            GameBoot.SetField(key, "_unpickedObjects", StateObject("Unpicked", key));
            GameBoot.SetField(key, "_pickedObjects", StateObject("Picked", key));
        }

        var go = GameBoot.Add<ParentalControlTransitionButton>("Go", window);
        GameBoot.SetField(go, "_unlockedObjects", StateObject("Unlocked", go));
        GameBoot.SetField(go, "_lockedObjects", StateObject("Locked", go));
    }
}
