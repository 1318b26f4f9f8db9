using System.Collections.Generic;
using System.Linq;
using Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuCycleTests
{
    [Fact]
    public void NewOrFinishedCycleShowsAnotherApplianceAndPlaysTheComputerAndDedusAnimation()
    {
        var container = GameBoot.Boot(() => Random.InitState(11));
        Assert.True(GameBoot.PlayLogo(30));
        EngineHost.RunFrame();
        var cycle = container.Resolve<CycleController>();
        var shown = new List<string>();
        for (var i = 0; i < 6; i++)
        {
            var menu = GameScenes.MainMenu;
            var preview = menu.ApplianceWp.GetComponentInChildren<BaseAppliance>();
            Assert.Equal((ApplianceId)PlayerPrefs.GetInt("LastAppliance") + "(Clone)", preview.name);
            shown.Add(preview.name);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(MainMenuScene.ComputerHidden, menu.Computer.transform.localPosition);

            EngineHost.RunSeconds(8);
            Assert.Equal(Vector3.zero, menu.Computer.transform.localPosition);
            Assert.Equal(Vector3.zero, menu.Dedus.localPosition);
            Assert.Equal(Vector3.zero, menu.Play.transform.localPosition);
            Assert.Equal(new Vector3(2.6f, 2.6f, 2.6f), preview.transform.localScale);
            Assert.Contains("Active", menu.Computer.GetComponentInChildren<Animator>().TriggerHistory);

            FinishCycle(cycle);
        }

        Assert.DoesNotContain(shown.Zip(shown.Skip(1)), pair => pair.First == pair.Second);
        Assert.True(shown.Distinct().Count() > 2);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MidCycleMenuJumpsToTheEndPoseAndResetsTheStartedAction()
    {
        var container = GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        var cycle = container.Resolve<CycleController>();
        var appliance = PlayerPrefs.GetInt("LastAppliance");
        cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished;
        cycle.GameCycle[GameActionId.FlyToAppliance].State = ActionState.Started;

        container.Resolve<LevelChanger>().StartLoadLevel(LevelId.MainMenu);
        var menu = WaitForMenu(GameScenes.MainMenu);
        Assert.Equal(Vector3.zero, menu.Computer.transform.localPosition);
        Assert.Equal(Vector3.zero, menu.Dedus.localPosition);
        Assert.Equal(Vector3.zero, menu.Play.transform.localPosition);
        Assert.Equal(appliance, PlayerPrefs.GetInt("LastAppliance"));
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.ConstructHeli].State);
        Assert.Equal(ActionState.Init, cycle.GameCycle[GameActionId.FlyToAppliance].State);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>Every action Finished, as the levels leave them, then the cycle's next step: back to a new main menu.</summary>
    private static void FinishCycle(CycleController cycle)
    {
        var menu = GameScenes.MainMenu;
        foreach (var action in cycle.GameCycle.Values)
        {
            action.State = ActionState.Finished;
        }

        cycle.PlayNextAction();
        WaitForMenu(menu);
    }

    /// <summary>Runs until a main menu other than the given one has loaded and started.</summary>
    private static MainMenuScene WaitForMenu(MainMenuScene previous)
    {
        Assert.True(EngineHost.RunUntil(() => GameScenes.MainMenu != previous, 300));
        EngineHost.RunFrame();
        return GameScenes.MainMenu;
    }
}
