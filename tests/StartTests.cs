/*
 * Plays the game's start through the test engine host and checks what a player would see. Each
 * test first calls GameBoot.Boot, which hands back the container the services are resolved from,
 * and then advances frames or seconds of game time with EngineHost. Along the way the tests assert
 * on the active scene, on windows, on PlayerPrefs keys and on the exceptions the host collected.
 * The tests share global state (PlayerPrefs, the active scene, the static GameBoot.Logo, the
 * current culture), so each one sets the values it depends on.
 */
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
        // The load screen manager is resolved before any frame runs so that its flag can be
        // sampled on every frame that follows.
        var loadscreen = container.Resolve<LoadscreenManager>();
        EngineHost.RunFrames(2);
        Assert.Equal(LevelId.Logo.ToString(), SceneManager.GetActiveScene().name);
        Assert.False(GameBoot.GetWindow(GameBoot.Logo.AgeWindow).activeSelf);

        // The age window must show within 300 frames, and the time check that follows requires
        // more than two seconds of game time to have passed first.
        EngineHost.RunUntil(() => GameBoot.GetWindow(GameBoot.Logo.AgeWindow).activeSelf, 300);
        Assert.True(Time.time > 2f);
        // The flag is OR-ed on every frame, so a load screen that shows for even one frame fails
        // the test.
        var sawLoadScreen = false;
        Assert.True(EngineHost.RunUntil(() =>
        {
            // The answer is given on every frame because the loop cannot tell which window is up;
            // the test expects age 9 to count as under age.
            GameBoot.Logo.Answer(9);
            sawLoadScreen |= loadscreen.IsLoadScreenShowed;
            return SceneManager.GetActiveScene().name == LevelId.MainMenu.ToString();
        }, 600));

        Assert.False(sawLoadScreen);
        Assert.Equal(9, PlayerPrefs.GetInt("USER_AGE"));
        Assert.True(container.Resolve<COPPA>().IsUnderAge);
        // Reading the key with a default of 1 makes the check pass only when the key is stored
        // with a value other than 1.
        Assert.False(PlayerPrefs.GetInt("TERMSOFUSE_ANSWERED", 1) == 1);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void StoredAgeSkipsTheAgeWindowAndConsentIsAskedWhereTheRegionNeedsItAndKeepsTheAnswer()
    {
        var culture = CultureInfo.CurrentCulture;
        // The test expects the consent window under the de-DE culture; the finally block restores
        // the earlier culture so later tests see their own.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // The whole start runs twice, once agreeing and once disagreeing, and each pass boots
            // afresh.
            foreach (var agree in new[] { true, false })
            {
                var container = GameBoot.Boot(() => PlayerPrefs.SetInt("USER_AGE", 30));
                var consentShown = false;
                var ageShown = false;
                Assert.True(EngineHost.RunUntil(() =>
                {
                    var logo = GameBoot.Logo;
                    ageShown |= GameBoot.GetWindow(logo.AgeWindow).activeSelf;
                    consentShown |= GameBoot.GetWindow(logo.ConsentWindow).activeSelf;
                    // The disagree button may not exist or be active yet on a given frame, so it
                    // is pressed only once it is live in the hierarchy; pressing it must bring up
                    // the DisagreePage and hide the agree button.
                    if (!agree && logo.DisagreeButton != null && logo.DisagreeButton.gameObject.activeInHierarchy)
                    {
                        logo.DisagreeButton.Press();
                        Assert.True(GameBoot.GetWindow(logo.ConsentWindow).transform.Find("DisagreePage").gameObject.activeSelf);
                        Assert.False(logo.AgreeButton.gameObject.activeSelf);
                    }

                    logo.Answer(30);
                    return SceneManager.GetActiveScene().name == LevelId.MainMenu.ToString();
                }, 600));

                Assert.False(ageShown);
                Assert.True(consentShown);
                Assert.Equal(agree, container.Resolve<IAskForConsent>().ConsentResult);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void BackKeyClosesThePopupThenGoesBackFromLevel1WaitsOutTheLoadScreenDoorsAndAsksToLeaveAtTheMenu()
    {
        var container = GameBoot.Boot();
        GameBoot.PlayLogo(30);
        var levelChanger = container.Resolve<LevelChanger>();
        var loadscreen = container.Resolve<LoadscreenManager>();
        var popups = container.Resolve<PopupManager>();
        // The door transform is read from a private field, so its position can be checked while
        // the load screen plays.
        var door = GameBoot.GetField<Transform>(loadscreen, "_upLeftDoor");
        levelChanger.StartLoadLevel(LevelId.Level1, false);
        EngineHost.RunFrames(2);
        popups.ShowPopup(PopupId.Push);
        EngineHost.RunSeconds(0.3f);
        // The first Escape only closes the open popup and leaves the game in Level1; the second
        // one goes back to the main menu within three frames.
        Input.PressKey(KeyCode.Escape);
        EngineHost.RunSeconds(0.5f);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Equal(LevelId.Level1.ToString(), SceneManager.GetActiveScene().name);
        Input.PressKey(KeyCode.Escape);
        EngineHost.RunFrames(3);
        Assert.Equal(LevelId.MainMenu.ToString(), SceneManager.GetActiveScene().name);

        // With the second argument set to true a load screen is shown. An Escape pressed while it
        // plays must open no popup.
        levelChanger.StartLoadLevel(LevelId.MainMenu, true);
        Input.PressKey(KeyCode.Escape);
        EngineHost.RunSeconds(0.8f);
        Assert.Null(MNPopup.Current);
        Assert.True(loadscreen.IsLoadScreenShowed);
        Assert.Equal(Vector3.zero, door.localPosition);
        Assert.True(container.Resolve<SoundManager>().IsPlayed("s_loading"));

        EngineHost.RunUntil(() => !loadscreen.IsLoadScreenShowed, 300);
        Assert.Equal(LevelId.MainMenu.ToString(), SceneManager.GetActiveScene().name);
        EngineHost.RunSeconds(1f);
        // One second after the load screen hides, the door sits at (-15, 15, 0) instead of the
        // local origin.
        Assert.Equal(new Vector3(-15, 15, 0), door.localPosition);
        Input.PressKey(KeyCode.Escape);
        EngineHost.RunFrames(2);
        Assert.Equal("Do you want to leave the game?", MNPopup.Current.Message);
        MNPopup.Current.Pick("Leave");
        Assert.True(EngineHost.QuitCalled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CheatPanelChangesLevelOpensPopupAndKillsPrefsInDebugBuildsOnly()
    {
        var container = GameBoot.Boot(() => Debug.isDebugBuild = true);
        GameBoot.PlayLogo(30);
        // QueuePress presses a drawn GUI button by its label; the pause gives the panel time to
        // draw the next set of buttons before the level is picked.
        GUI.QueuePress("Change\nlevel");
        EngineHost.RunSeconds(1f);
        GUI.QueuePress(LevelId.Garage.ToString());
        EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.Garage.ToString(), 300);
        Assert.Equal(LevelId.Garage.ToString(), SceneManager.GetActiveScene().name);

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
        // Exactly one drawn button may have a label containing "PlayerPrefs"; the test presses
        // that button and checks that the progress key is gone.
        var killButton = Assert.Single(GUI.DrawnButtons, label => label.Contains("PlayerPrefs"));
        GUI.QueuePress(killButton);
        EngineHost.RunSeconds(0.5f);
        Assert.False(PlayerPrefs.HasKey("SomeProgress"));

        // The second boot has no setup that sets isDebugBuild, and the test expects no cheat
        // buttons to be drawn after it.
        GameBoot.Boot();
        GameBoot.PlayLogo(30);
        EngineHost.RunFrames(3);
        Assert.Empty(GUI.DrawnButtons);
    }
}
