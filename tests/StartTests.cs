using System.Globalization;
using Advertisment;
using Logo.DefaultScreens;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheLogoAsksTheAgeAndTermsThenLoadsTheMainMenuWithoutLoadScreen()
    {
        var container = GameBoot.Boot();
        var loadscreen = container.Resolve<LoadscreenManager>();
        EngineHost.RunFrames(2);
        Assert.Equal(LevelId.Logo.ToString(), SceneManager.GetActiveScene().name);
        Assert.False(GameBoot.GetWindow(GameBoot.Logo.AgeWindow).activeSelf);

        EngineHost.RunUntil(() => GameBoot.GetWindow(GameBoot.Logo.AgeWindow).activeSelf, 300);
        Assert.True(Time.time > 2f);
        var sawLoadScreen = false;
        Assert.True(EngineHost.RunUntil(() =>
        {
            GameBoot.Logo.Answer(9);
            sawLoadScreen |= loadscreen.IsLoadScreenShowed;
            return SceneManager.GetActiveScene().name == LevelId.MainMenu.ToString();
        }, 600));

        Assert.False(sawLoadScreen);
        Assert.Equal(9, PlayerPrefs.GetInt("USER_AGE"));
        Assert.True(container.Resolve<COPPA>().IsUnderAge);
        Assert.False(PlayerPrefs.GetInt("TERMSOFUSE_ANSWERED", 1) == 1);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void StoredAgeSkipsTheAgeWindowAndConsentIsAskedWhereTheRegionNeedsIt()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var container = GameBoot.Boot(() => PlayerPrefs.SetInt("USER_AGE", 30));
            var consentShown = false;
            var ageShown = false;
            Assert.True(EngineHost.RunUntil(() =>
            {
                ageShown |= GameBoot.GetWindow(GameBoot.Logo.AgeWindow).activeSelf;
                consentShown |= GameBoot.GetWindow(GameBoot.Logo.ConsentWindow).activeSelf;
                GameBoot.Logo.Answer(30);
                return SceneManager.GetActiveScene().name == LevelId.MainMenu.ToString();
            }, 600));

            Assert.False(ageShown);
            Assert.True(consentShown);
            Assert.True(container.Resolve<IAskForConsent>().ConsentResult);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void LoadScreenDoorsCloseOverALevelChangeAndBackButtonWaitsMeanwhile()
    {
        var container = GameBoot.Boot();
        GameBoot.PlayLogo(30);
        var backPresses = 0;
        GameBoot.SceneBuilders[LevelId.Level1.ToString()] = root =>
        {
            var back = Prefabs.CreateObject<tk2dUIItem>("BackButton", root);
            back.OnClick += () => backPresses++;
            var installer = GameBoot.Add<BackButtonInstaller>("BackButtonInstaller", root);
            GameBoot.SetField(installer, "_backButton", back);
        };
        var levelChanger = container.Resolve<LevelChanger>();
        var loadscreen = container.Resolve<LoadscreenManager>();
        var door = GameBoot.GetField<Transform>(loadscreen, "_upLeftDoor");
        levelChanger.StartLoadLevel(LevelId.Level1, false);
        EngineHost.RunFrames(2);
        Input.PressKey(KeyCode.Escape);
        EngineHost.RunFrames(3);
        Assert.Equal(1, backPresses);

        levelChanger.StartLoadLevel(LevelId.MainMenu, true);
        Input.PressKey(KeyCode.Escape);
        EngineHost.RunSeconds(0.8f);
        Assert.Equal(1, backPresses);
        Assert.True(loadscreen.IsLoadScreenShowed);
        Assert.Equal(Vector3.zero, door.localPosition);
        Assert.True(container.Resolve<SoundManager>().IsPlayed("s_loading"));

        EngineHost.RunUntil(() => !loadscreen.IsLoadScreenShowed, 300);
        Assert.Equal(LevelId.MainMenu.ToString(), SceneManager.GetActiveScene().name);
        EngineHost.RunSeconds(1f);
        Assert.Equal(new Vector3(-15, 15, 0), door.localPosition);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CheatPanelChangesLevelOpensPopupAndKillsPrefsInDebugBuildsOnly()
    {
        var container = GameBoot.Boot(() => Debug.isDebugBuild = true);
        GameBoot.PlayLogo(30);
        GUI.QueuePress("Change\nlevel");
        EngineHost.RunSeconds(1f);
        GUI.QueuePress(LevelId.Garage.ToString());
        EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.Garage.ToString(), 300);
        Assert.Equal(LevelId.Garage.ToString(), SceneManager.GetActiveScene().name);

        var popup = Prefabs.Create<PopupScreenWindow>("Settings");
        GameBoot.SetField(popup, "_settings", new PopupScreenSettings());
        EngineHost.RegisterResource("Popups/Settings", popup.gameObject);
        var shown = new System.Collections.Generic.List<PopupId>();
        container.Resolve<PopupManager>().OnPopupShow += shown.Add;
        GUI.QueuePress("Open\npopup");
        EngineHost.RunSeconds(1f);
        GUI.QueuePress(PopupId.Settings.ToString());
        EngineHost.RunSeconds(1f);
        Assert.Equal(new[] { PopupId.Settings }, shown);

        PlayerPrefs.SetInt("SomeProgress", 3);
        GUI.QueuePress("Settings");
        EngineHost.RunSeconds(1f);
        var killButton = Assert.Single(GUI.DrawnButtons, label => label.Contains("PlayerPrefs"));
        GUI.QueuePress(killButton);
        EngineHost.RunSeconds(0.5f);
        Assert.False(PlayerPrefs.HasKey("SomeProgress"));

        GameBoot.Boot();
        GameBoot.PlayLogo(30);
        EngineHost.RunFrames(3);
        Assert.Empty(GUI.DrawnButtons);
    }
}
