using System;
using System.Collections.Generic;
using Common.ContentService;
using InAppPurchasing;
using Localization;
using TMPro;
using UnityEngine;
using Xunit;
using Zenject;

public class CommonServicesTests
{
    [Fact]
    public void CheckConnectionRunsOnSuccessOnlineAndShowsTheAskedMessageOffline()
    {
        EngineHost.Reset();
        var container = CreateContext();
        var connection = container.Resolve<IInternetConnection>();
        var localization = container.Resolve<ILocalizationController>();
        var calls = new List<string>();

        connection.CheckConnection(() => calls.Add("online ok"), () => calls.Add("online failed"), LostInternetMessage.Dialog);
        Application.internetReachability = NetworkReachability.NotReachable;
        connection.CheckConnection(() => calls.Add("ok"), () => calls.Add("failed"), LostInternetMessage.watchAds);
        var dialog = MNPopup.Current;
        dialog.Pick(localization.GetText("Common.Ok"));
        connection.CheckConnection(() => calls.Add("ok"), () => calls.Add("silent failed"), LostInternetMessage.Silence);

        Assert.Equal(new[] { "online ok", "failed", "silent failed" }, calls);
        Assert.Single(MNPopup.Shown);
        Assert.Equal(localization.GetText("Common.Allert.Attention"), dialog.Title);
        Assert.Equal(localization.GetText("Common.Internet.Lost.WatchAds"), dialog.Message);
        Assert.NotEqual("Common.Internet.Lost.WatchAds", dialog.Message);
    }

    [Fact]
    public void CloseAppButtonAsksOnceNoClosesTheDialogAndYesQuits()
    {
        EngineHost.Reset();
        var container = CreateContext();
        var localization = container.Resolve<ILocalizationController>();
        var button = container.InstantiatePrefabForComponent<CloseAppButton>(
            TestSupport.CreatePrefab<CloseAppButton>("CloseAppButton").gameObject);
        var item = button.GetComponent<tk2dUIItem>();

        item.SimulateClick();
        item.SimulateClick();
        Assert.Single(MNPopup.Shown);
        Assert.Equal(localization.GetText("Common.Allert.CloseApp.Body"), MNPopup.Current.Message);
        MNPopup.Current.Pick(localization.GetText("Common.Allert.CloseApp.No"));
        Assert.False(EngineHost.QuitCalled);

        item.SimulateClick();
        Assert.Equal(2, MNPopup.Shown.Count);
        MNPopup.Current.Pick(localization.GetText("Common.Allert.CloseApp.Yes"));
        Assert.True(EngineHost.QuitCalled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CoppaStoresTheAgeAndCountsTwelveAndBelowAsUnderAge()
    {
        EngineHost.Reset();
        var coppa = CreateContext().Resolve<COPPA>();
        var updates = 0;
        coppa.OnAgeUpdate += () => updates++;
        Assert.False(coppa.AgeExists);

        coppa.SetAge(12);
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
        EngineHost.Reset();
        var container = CreateContext();
        var textInput = container.Resolve<ITextInput>();
        var prefab = TestSupport.CreatePrefab<TextMeshProInput>("NameField");
        var label = TestSupport.AddChild(prefab.gameObject, "Label").AddComponent<TextMeshPro>();
        GameBoot.SetField(prefab, "_label", label);
        var field = container.InstantiatePrefabForComponent<TextMeshProInput>(prefab.gameObject);
        var typed = new List<string>();
        textInput.OnInput += typed.Add;
        field.Text = "Al";

        field.GetComponent<tk2dUIItem>().SimulateClick();
        var keyboard = TouchScreenKeyboard.Current;
        Assert.Equal("Al", keyboard.text);
        EngineHost.RunFrame();
        keyboard.text = "Alex";
        EngineHost.RunFrame();
        Assert.Equal("Alex", field.Text);
        Assert.Equal("Alex", field.GetComponentInChildren<TextMeshPro>().text);

        textInput.StopInput();
        Assert.False(keyboard.active);
        keyboard.text = "Bob";
        EngineHost.RunFrames(2);
        Assert.Equal("Alex", field.Text);
        Assert.Equal(new[] { "Alex" }, typed);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void KeyboardClosedByTheUserEndsTheInputAndTheFieldCanBePressedAgain()
    {
        EngineHost.Reset();
        var container = CreateContext();
        var field = container.InstantiatePrefabForComponent<TextMeshProInput>(
            TestSupport.CreatePrefab<TextMeshProInput>("NameField").gameObject);
        var focus = new List<string>();
        field.OnFocusEnable += () => focus.Add("on");
        field.OnFocusDisable += () => focus.Add("off");

        field.GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunFrame();
        TouchScreenKeyboard.Current.text = "Sam";
        EngineHost.RunFrame();
        TouchScreenKeyboard.Current.Submit();
        EngineHost.RunFrame();
        field.GetComponent<tk2dUIItem>().SimulateClick();

        Assert.Equal(new[] { "on", "off", "on" }, focus);
        Assert.True(TouchScreenKeyboard.visible);
        Assert.Equal("Sam", TouchScreenKeyboard.Current.text);
    }

    [Fact]
    public void DeviceInfoDebugLogVersionLabelAndPlayTime()
    {
        EngineHost.Reset();
        Screen.width = 2340;
        Screen.height = 1080;
        Application.internetReachability = NetworkReachability.NotReachable;
        var container = CreateContext(c =>
        {
            c.Install<ContentServiceInstaller>();
            InAppPurchasingInstaller.Install(c, TestSupport.CreatePrefab<InAppController>("InAppCamera").gameObject);
        });
        var lines = new List<string>();
        container.Resolve<IDebugService>().OnLog += lines.Add;
        var labelPrefab = TestSupport.CreatePrefab<BuildVersionLabel>("Version");
        GameBoot.SetField(labelPrefab, "_textMesh", labelPrefab.gameObject.AddComponent<TextMeshPro>());

        container.Resolve<IDebugService>().Log("DEBUG_ADS", "Banner show");
        var label = container.InstantiatePrefabForComponent<BuildVersionLabel>(labelPrefab.gameObject);
        EngineHost.RunSeconds(2f);
        EngineHost.SetApplicationPause(true);

        Assert.Equal(DeviceType.phone, DeviceInfo.DeviceType);
        Assert.Equal(DeviceAspectRatio.ratio_217x100, DeviceInfo.DeviceAspectRatio);
        Assert.Equal(new[] { "[DEBUG_ADS] Banner show" }, lines);
        Assert.Equal("v1.0f(1)", label.GetComponent<TextMeshPro>().text);
        Assert.InRange(PlayerPrefs.GetFloat("Common.TotalSessionTimer"), 1.9f, 2.1f);
        Assert.InRange(container.Resolve<AppTimeCounterService>().LastSessionTimer, 1.9f, 2.1f);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>A project context with the common services joined as GlobalInstaller joins them.</summary>
    private static DiContainer CreateContext(Action<DiContainer> more = null)
    {
        return DelegateInstaller.CreateProjectContext(c =>
        {
            c.Install<CommonSubmoduleInstaller>();
            c.Install<LocalizationInstaller<GoogleSheetsLocalizationController>>();
            c.Install<InternetConnectionInstaller<InternetConnection>>();
            more?.Invoke(c);
        });
    }
}
