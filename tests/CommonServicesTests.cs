/*
 * Checks shared services of the booted game: the internet connection check, the close-app dialog,
 * COPPA age storage, keyboard text input, device classification, the debug log, the version label
 * and the session timers. Each test resolves its services from the boot container and observes the
 * recorded system dialogs, the keyboard and prefs.
 */
using System.Collections.Generic;
using Localization;
using TMPro;
using UnityEngine;
using Xunit;

public class CommonServicesTests
{
    [Fact]
    public void CheckConnectionRunsOnSuccessOnlineAndShowsTheAskedMessageOffline()
    {
        TestSupport.BootToMenu();
        var connection = GameBoot.Container.Resolve<IInternetConnection>();
        var localization = GameBoot.Container.Resolve<ILocalizationController>();
        var calls = new List<string>();

        // Online, only the success callback runs and no dialog appears, whatever message type is
        // asked for.
        connection.CheckConnection(() => calls.Add("online ok"), () => calls.Add("online failed"), LostInternetMessage.Dialog);
        Application.internetReachability = NetworkReachability.NotReachable;
        connection.CheckConnection(() => calls.Add("ok"), () => calls.Add("failed"), LostInternetMessage.watchAds);
        // The failure callback runs only after the dialog's OK button is picked, which is why
        // "failed" is recorded in order.
        var dialog = MNPopup.Current;
        dialog.Pick(localization.GetText("Common.Ok"));
        connection.CheckConnection(() => calls.Add("ok"), () => calls.Add("silent failed"), LostInternetMessage.Silence);

        Assert.Equal(new[] { "online ok", "failed", "silent failed" }, calls);
        // The silent mode fails without any dialog, so the watch-ads message is the only dialog
        // shown.
        Assert.Single(MNPopup.Shown);
        Assert.Equal(localization.GetText("Common.Allert.Attention"), dialog.Title);
        Assert.Equal(localization.GetText("Common.Internet.Lost.WatchAds"), dialog.Message);
        // Makes sure the message was looked up, not passed through as its raw key.
        Assert.NotEqual("Common.Internet.Lost.WatchAds", dialog.Message);
    }

    [Fact]
    public void CloseAppButtonAsksOnceNoClosesTheDialogAndYesQuits()
    {
        TestSupport.BootToMenu();
        var localization = GameBoot.Container.Resolve<ILocalizationController>();
        var button = GameScenes.MainMenu.CloseAppButton;

        Assert.True(GameBoot.Tap(button));
        // A second tap while the dialog is up does not open another.
        Assert.True(GameBoot.Tap(button));
        Assert.Single(MNPopup.Shown);
        Assert.Equal(localization.GetText("Common.Allert.CloseApp.Body"), MNPopup.Current.Message);
        MNPopup.Current.Pick(localization.GetText("Common.Allert.CloseApp.No"));
        Assert.False(EngineHost.QuitCalled);

        Assert.True(GameBoot.Tap(button));
        // After No, the button works again and opens a fresh dialog, where Yes quits.
        Assert.Equal(2, MNPopup.Shown.Count);
        MNPopup.Current.Pick(localization.GetText("Common.Allert.CloseApp.Yes"));
        Assert.True(EngineHost.QuitCalled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CoppaStoresTheAgeAndCountsTwelveAndBelowAsUnderAge()
    {
        GameBoot.Boot();
        var coppa = GameBoot.Container.Resolve<COPPA>();
        var updates = 0;
        coppa.OnAgeUpdate += () => updates++;
        Assert.False(coppa.AgeExists);

        // Answering 12 in the logo counts as under age and fires the first update; SetAge(13)
        // fires the second and overwrites USER_AGE.
        Assert.True(GameBoot.PlayLogo(12));
        Assert.True(coppa.AgeExists);
        Assert.True(coppa.IsUnderAge);
        coppa.SetAge(13);

        Assert.False(coppa.IsUnderAge);
        Assert.Equal(13, PlayerPrefs.GetInt("USER_AGE"));
        Assert.Equal(2, updates);
    }

    [Fact]
    public void PressedTextFieldGetsTheTypedTextUntilTheInputStops()
    {
        GameBoot.Boot();
        var textInput = GameBoot.Container.Resolve<ITextInput>();
        var field = GameBoot.Logo.AgeInput;
        var typed = new List<string>();
        textInput.OnInput += typed.Add;

        // The age window presses its field for the player: the keyboard opens with the field's (empty) text.
        Assert.True(EngineHost.RunUntil(() => TouchScreenKeyboard.visible, 300));
        var keyboard = TouchScreenKeyboard.Current;
        Assert.Equal(field.Text, keyboard.text);
        EngineHost.RunFrame();
        keyboard.text = "12";
        // Keyboard text reaches the field and its TextMeshPro label on the next frame.
        EngineHost.RunFrame();
        Assert.Equal("12", field.Text);
        Assert.Equal("12", field.GetComponentInChildren<TextMeshPro>().text);

        // After StopInput the keyboard closes, and later keyboard changes no longer reach the
        // field; OnInput fired only once, with "12".
        textInput.StopInput();
        Assert.False(keyboard.active);
        keyboard.text = "3";
        EngineHost.RunFrames(2);
        Assert.Equal("12", field.Text);
        Assert.Equal(new[] { "12" }, typed);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void KeyboardClosedByTheUserEndsTheInputAndTheFieldCanBePressedAgain()
    {
        GameBoot.Boot();
        var field = GameBoot.Logo.AgeInput;
        var focus = new List<string>();
        field.OnFocusEnable += () => focus.Add("on");
        field.OnFocusDisable += () => focus.Add("off");

        Assert.True(EngineHost.RunUntil(() => TouchScreenKeyboard.visible, 300));
        EngineHost.RunFrame();
        TouchScreenKeyboard.Current.text = "7";
        EngineHost.RunFrame();
        // Submitting closes the keyboard and removes focus; tapping the field again brings focus
        // back and reopens the keyboard with the kept text "7".
        TouchScreenKeyboard.Current.Submit();
        EngineHost.RunFrame();
        Assert.True(GameBoot.Tap(field));

        Assert.Equal(new[] { "on", "off", "on" }, focus);
        Assert.True(TouchScreenKeyboard.visible);
        Assert.Equal("7", TouchScreenKeyboard.Current.text);
    }

    [Fact]
    public void DeviceInfoDebugLogVersionLabelAndPlayTime()
    {
        TestSupport.BootToMenu(() =>
        {
            // A 2340 × 1080 screen gives 2340 / 1080 ≈ 2.17, which maps to the 217:100 aspect
            // ratio and a phone device type.
            Screen.width = 2340;
            Screen.height = 1080;
        });
        var debug = GameBoot.Container.Resolve<IDebugService>();
        var timer = GameBoot.Container.Resolve<AppTimeCounterService>();
        var lines = new List<string>();
        debug.OnLog += lines.Add;
        debug.Log("DEBUG_ADS", "Banner show");
        // The handler is removed right after one call, so only that single formatted line is
        // captured.
        debug.OnLog -= lines.Add;
        TestSupport.OpenSettings();
        var label = GameBoot.Container.Resolve<PopupManager>().GetComponentInChildren<BuildVersionLabel>();

        var totalBefore = PlayerPrefs.GetFloat("Common.TotalSessionTimer");
        var sessionBefore = timer.CurrentSessionTimer;
        EngineHost.RunSeconds(2f);
        // Pausing the app stores the timers; two seconds of play must add about 2 seconds to both
        // the total and the last session time.
        EngineHost.SetApplicationPause(true);

        Assert.Equal(DeviceType.phone, DeviceInfo.DeviceType);
        Assert.Equal(DeviceAspectRatio.ratio_217x100, DeviceInfo.DeviceAspectRatio);
        Assert.Equal(new[] { "[DEBUG_ADS] Banner show" }, lines);
        Assert.Equal("v1.0f(1)", label.GetComponent<TextMeshPro>().text);
        Assert.InRange(PlayerPrefs.GetFloat("Common.TotalSessionTimer") - totalBefore, 1.9f, 2.1f);
        Assert.InRange(timer.LastSessionTimer - sessionBefore, 1.9f, 2.1f);
        Assert.Empty(EngineHost.Exceptions);
    }
}
