using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelChangerTests
{
    [Fact]
    public void StartLoadLevelShowsTheLoadScreenLoadsTheSceneAndHidesTheScreen()
    {
        EngineHost.Reset();
        SceneManager.LoadScene(LevelId.Logo.ToString());
        var loadscreenPrefab = TestSupport.CreatePrefab<LoadscreenManager>("Loadscreen");
        GameBoot.SetField(loadscreenPrefab, "_screen", TestSupport.AddChild(loadscreenPrefab.gameObject, "Screen"));
        var container = DelegateInstaller.CreateProjectContext(c =>
            LevelChangerInstaller.Install<LoadscreenManager>(c, loadscreenPrefab.gameObject));
        var levelChanger = container.Resolve<LevelChanger>();
        var loadscreen = container.Resolve<LoadscreenManager>();
        var events = new List<string>();
        levelChanger.OnStartLoad += id => events.Add("start " + id);
        levelChanger.OnEndLoad += id => events.Add("end " + id);
        levelChanger.OnLoadScreenHide += () => events.Add("hidden");
        EngineHost.RunFrames(2);

        levelChanger.StartLoadLevel(LevelId.MainMenu, true);
        levelChanger.StartLoadLevel(LevelId.Garage, true);
        Assert.True(loadscreen.IsLoadScreenShowed);
        Assert.Equal(LevelId.Logo.ToString(), SceneManager.GetActiveScene().name);

        EngineHost.RunSeconds(0.15f);
        Assert.Equal(LevelId.MainMenu.ToString(), SceneManager.GetActiveScene().name);
        Assert.Equal(LevelId.Logo, levelChanger.PreviousScene);
        EngineHost.RunSeconds(0.15f);
        Assert.False(loadscreen.IsLoadScreenShowed);
        Assert.Equal(new[] { "start MainMenu", "end MainMenu", "hidden" }, events);

        levelChanger.StartLoadLevel(LevelId.Garage, false);
        Assert.False(loadscreen.IsLoadScreenShowed);
        EngineHost.RunFrame();
        Assert.Equal(LevelId.Garage, levelChanger.CurrentLevel);
        Assert.Equal(LevelId.MainMenu, levelChanger.PreviousScene);
        Assert.Empty(EngineHost.Exceptions);
    }
}
