/*
 * Checks that LevelChanger loads Level1 from the main menu behind the load screen and comes back
 * without it. It checks the order of the OnStartLoad, OnEndLoad and OnLoadScreenHide events and
 * that a second tap during a running load is dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelChangerTests
{
    [Fact]
    public void StartLoadLevelShowsTheLoadScreenLoadsTheSceneAndHidesTheScreen()
    {
        var container = GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        EngineHost.RunFrame();
        var levelChanger = container.Resolve<LevelChanger>();
        var loadscreen = container.Resolve<LoadscreenManager>();
        var events = new List<string>();
        levelChanger.OnStartLoad += id => events.Add("start " + id);
        levelChanger.OnEndLoad += id => events.Add("end " + id);
        levelChanger.OnLoadScreenHide += () => events.Add("hidden");

        // A double tap: the second request is dropped while the first load runs.
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Level1Button));
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Level1Button));
        Assert.True(loadscreen.IsLoadScreenShowed);
        // Just after the taps the menu is still the active scene, because the level loads only
        // once the load screen is up.
        Assert.Equal(LevelId.MainMenu.ToString(), SceneManager.GetActiveScene().name);

        // The doors close in a second, then the level loads behind them.
        EngineHost.RunSeconds(1.2f);
        // After 1.2 s Level1 is active and PreviousScene records the menu, but the screen still
        // covers it.
        Assert.Equal(LevelId.Level1.ToString(), SceneManager.GetActiveScene().name);
        Assert.Equal(LevelId.MainMenu, levelChanger.PreviousScene);
        Assert.True(loadscreen.IsLoadScreenShowed);
        EngineHost.RunSeconds(0.8f);
        Assert.False(loadscreen.IsLoadScreenShowed);
        // A single start and end pair shows that the second tap started no load.
        Assert.Equal(new[] { "start Level1", "end Level1", "hidden" }, events);

        // The back button returns with no load screen, and one frame later CurrentLevel is the
        // menu.
        Assert.True(GameBoot.Tap(GameScenes.Level1.BackButton));
        Assert.False(loadscreen.IsLoadScreenShowed);
        EngineHost.RunFrame();
        Assert.Equal(LevelId.MainMenu, levelChanger.CurrentLevel);
        Assert.Equal(LevelId.Level1, levelChanger.PreviousScene);
        Assert.Empty(EngineHost.Exceptions);
    }
}
