/*
 * Boots the app to the main menu and checks how the menu follows the CycleController's game cycle:
 * a new or finished cycle shows another appliance and plays the computer and Dedus animation, a
 * mid-cycle visit jumps to the end pose, and the full-version popup holds the animation back.
 * Other tests follow Play through the cycle's levels and check the AppMetrica start and finish
 * reports and the count of completed cycles. Where a level would finish an action, the tests set
 * the action's State themselves and call PlayNextAction, then wait on scene names or OnEndLoad.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuCycleTests
{
    [Fact]
    public void NewOrFinishedCycleShowsAnotherApplianceAndPlaysTheComputerAndDedusAnimation()
    {
        // Seeding Random with 11 makes the sequence of appliances the same on every run.
        var container = GameBoot.Boot(() => Random.InitState(11));
        Assert.True(GameBoot.PlayLogo(30));
        EngineHost.RunFrame();
        var cycle = container.Resolve<CycleController>();
        var shown = new List<string>();
        for (var i = 0; i < 6; i++)
        {
            var menu = GameScenes.MainMenu;
            var preview = menu.ApplianceWp.GetComponentInChildren<BaseAppliance>();
            // The preview is an Instantiate clone, so its name is the appliance id saved in
            // LastAppliance followed by "(Clone)".
            Assert.Equal((ApplianceId)PlayerPrefs.GetInt("LastAppliance") + "(Clone)", preview.name);
            shown.Add(preview.name);
            EngineHost.RunSeconds(0.5f);
            // Half a second in, the computer is still at its hidden position.
            Assert.Equal(MainMenuScene.ComputerHidden, menu.Computer.transform.localPosition);

            // Eight seconds later the animation has ended in the end pose with the preview at
            // scale 2.6 and the computer's Active trigger fired.
            EngineHost.RunSeconds(8);
            AssertEndPose(menu);
            Assert.Equal(new Vector3(2.6f, 2.6f, 2.6f), preview.transform.localScale);
            Assert.Contains("Active", menu.Computer.GetComponentInChildren<Animator>().TriggerHistory);

            FinishCycle(cycle);
        }

        // Zip pairs each appliance with the next one shown, so none repeats back to back, and more
        // than two different ones appear over the six rounds.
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
        // With ConstructHeli finished and FlyToAppliance started, the cycle is midway, as if the
        // menu were reached from a flight.
        cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished;
        cycle.GameCycle[GameActionId.FlyToAppliance].State = ActionState.Started;

        container.Resolve<LevelChanger>().StartLoadLevel(LevelId.MainMenu);
        var menu = WaitForMenu(GameScenes.MainMenu);
        // Midway through a cycle the menu skips the animation, keeps the saved appliance, leaves
        // finished actions alone and puts the started one back to Init.
        AssertEndPose(menu);
        Assert.Equal(appliance, PlayerPrefs.GetInt("LastAppliance"));
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.ConstructHeli].State);
        Assert.Equal(ActionState.Init, cycle.GameCycle[GameActionId.FlyToAppliance].State);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ReturningFromLevel1WithoutTheUnlockShowsFullVersionBeforeTheAnimation()
    {
        var container = GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        var popups = container.Resolve<PopupManager>();
        EngineHost.RunFrame();
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Level1Button));
        Assert.True(EngineHost.RunUntil(() => GameScenes.Level1 != null && IsActive(LevelId.Level1), 300));
        EngineHost.RunFrame();

        var menu = GameScenes.MainMenu;
        Assert.True(GameBoot.Tap(GameScenes.Level1.BackButton));
        menu = WaitForMenu(menu);
        var popup = popups.GetComponentInChildren<PopupFullVersion>();
        // On the way back from Level1 without the unlock the full-version popup opens with its
        // paid buttons hidden and the trial button moved to x 0, while the hide-paid pref is still
        // 0.
        Assert.Equal(PopupId.FullVersion, popups.LastPopupId);
        Assert.False(GameBoot.GetField<GameObject>(popup, "_paidSubscribeButtons").activeSelf);
        Assert.Equal(0f, GameBoot.GetField<Transform>(popup, "_trialSubscribeButton").localPosition.x);
        Assert.Equal(0, PlayerPrefs.GetInt("Popup.FullVersion.NeedToHidePaidSubscribeButtons"));
        // While the popup is open the animation does not run: after 8 s the computer is still
        // hidden.
        EngineHost.RunSeconds(8);
        Assert.Equal(MainMenuScene.ComputerHidden, menu.Computer.transform.localPosition);

        // Once the popup is closed the animation runs on to the end pose.
        popups.ClosePopup();
        EngineHost.RunSeconds(8);
        Assert.False(popups.IsAnyPopupsOpened);
        AssertEndPose(menu);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LevelButtonsLoadTheirLevelWithOrWithoutLoadScreenAndReloadTheCurrentOne()
    {
        var container = GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        var loadscreen = container.Resolve<LoadscreenManager>();
        var levels = container.Resolve<LevelChanger>();
        EngineHost.RunFrame();

        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Level1Button));
        Assert.True(loadscreen.IsLoadScreenShowed);
        Assert.True(EngineHost.RunUntil(() => IsActive(LevelId.Level1), 300));
        var level1 = GameScenes.Level1;
        EngineHost.RunSeconds(2);
        // Level1Button goes through the load screen, and the screen is gone 2 s after the level is
        // active.
        Assert.False(loadscreen.IsLoadScreenShowed);

        Assert.True(GameBoot.Tap(level1.ReloadButton));
        Assert.True(loadscreen.IsLoadScreenShowed);
        // The reload is waited for by comparing scene objects, since the scene name stays Level1;
        // the old root is destroyed, and CurrentLevel and PreviousScene are both Level1.
        Assert.True(EngineHost.RunUntil(() => GameScenes.Level1 != level1, 300));
        Assert.True(level1.Root == null);
        Assert.Equal(LevelId.Level1, levels.CurrentLevel);
        Assert.Equal(LevelId.Level1, levels.PreviousScene);
        EngineHost.RunSeconds(2);

        Assert.True(GameBoot.Tap(GameScenes.Level1.BackButton));
        // Back returns to the menu with no load screen.
        Assert.False(loadscreen.IsLoadScreenShowed);
        EngineHost.RunFrame();
        Assert.Equal(LevelId.MainMenu, levels.CurrentLevel);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PlayReportsTheCycleStartOnTheFirstActionOnlyAndLoadsGarageWithLoadScreen()
    {
        // With 5 cycles completed the cycle that starts is the sixth, so its report is
        // "start_6lvl".
        var container = GameBoot.Boot(() => PlayerPrefs.SetInt("CompletedCycleCount", 5));
        Assert.True(GameBoot.PlayLogo(30));
        var loadscreen = container.Resolve<LoadscreenManager>();
        var cycle = container.Resolve<CycleController>();
        // After 8 s the menu animation has ended and the Play button is out.
        EngineHost.RunSeconds(8);

        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Play));
        Assert.True(loadscreen.IsLoadScreenShowed);
        Assert.True(EngineHost.RunUntil(() => IsActive(LevelId.Garage), 300));
        Assert.Single(AppMetrica.ReportedEvents, e => e.Name == "start_6lvl");

        // Mid-cycle (the garage done), back in the menu: Play goes on without a new start report.
        PlayerPrefs.DeleteKey("Common.game_cycle_6_started");
        // With the started flag deleted, the single report comes from ConstructHeli being
        // Finished: Play carries on the cycle into CityFly instead of starting it again.
        cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished;
        container.Resolve<LevelChanger>().StartLoadLevel(LevelId.MainMenu);
        var menu = WaitForMenu(GameScenes.MainMenu);
        Assert.True(GameBoot.Tap(menu.Play));
        Assert.True(EngineHost.RunUntil(() => IsActive(LevelId.CityFly), 300));
        Assert.Single(AppMetrica.ReportedEvents, e => e.Name == "start_6lvl");
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CyclePlaysItsLevelsInOrderThenReportsTheEndCountsItAndReturnsToTheMenu()
    {
        // Two cycles are completed before this one, so it must end with "finish_3lvl" and a count
        // of 3.
        var container = GameBoot.Boot(() => PlayerPrefs.SetInt("CompletedCycleCount", 2));
        Assert.True(GameBoot.PlayLogo(30));
        var cycle = container.Resolve<CycleController>();
        var loaded = new List<LevelId>();
        container.Resolve<LevelChanger>().OnEndLoad += loaded.Add;
        EngineHost.RunSeconds(8);

        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Play));
        WaitForLoads(loaded, 1);
        cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished; // a friend picked
        cycle.PlayNextAction();
        WaitForLoads(loaded, 2);
        Assert.Equal(ActionState.Started, cycle.GameCycle[GameActionId.FlyToAppliance].State);
        // The flight to the appliance finishes and the cycle moves on to the fixing preview.
        Land(cycle);
        WaitForLoads(loaded, 3);
        cycle.GameCycle[GameActionId.MiniGame].State = ActionState.Finished; // the board repaired
        cycle.PlayNextAction(); // the Win popup closed
        WaitForLoads(loaded, 4);
        Assert.Equal(ActionState.Started, cycle.GameCycle[GameActionId.FlyToHome].State);
        Land(cycle);
        WaitForLoads(loaded, 5);
        Assert.Equal(ActionState.Started, cycle.GameCycle[GameActionId.CleaningHeli].State);
        // Ending the wash mini-game finishes CleaningHeli and loads the preview level, after which
        // the cycle counts as complete.
        GameScenes.Wash.MiniGame.End();
        WaitForLoads(loaded, 6);
        Assert.True(cycle.CycleComplete);
        cycle.PlayNextAction(); // the Win popup closed
        WaitForLoads(loaded, 7);

        Assert.Equal(new[] { LevelId.Garage, LevelId.CityFly, LevelId.FixingItemPreview, LevelId.CityFly,
            LevelId.HeliWashRoom, LevelId.FixingItemPreview, LevelId.MainMenu }, loaded);
        Assert.Equal(3, cycle.CompletedCycleCount);
        Assert.Single(AppMetrica.ReportedEvents, e => e.Name == "finish_3lvl");
        // Once the cycle is counted and the menu has loaded, the cycle is empty again.
        Assert.True(cycle.CycleEmpty);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>Every action Finished, as the levels leave them, then the cycle's next step: back to a new main menu.</summary>
    private static void FinishCycle(CycleController cycle)
    {
        var menu = GameScenes.MainMenu;
        foreach (var action in cycle.GameCycle.Values)
        {
            // Marking every action Finished is the state the levels leave behind at a cycle's end.
            action.State = ActionState.Finished;
        }

        // With every action finished, PlayNextAction goes back to a newly loaded main menu.
        cycle.PlayNextAction();
        WaitForMenu(menu);
    }

    /// <summary>The computer risen with the play button out, and Dedus beside it.</summary>
    private static void AssertEndPose(MainMenuScene menu)
    {
        Assert.Equal(Vector3.zero, menu.Computer.transform.localPosition);
        Assert.Equal(Vector3.zero, menu.Dedus.localPosition);
        Assert.Equal(Vector3.zero, menu.Play.transform.localPosition);
    }

    private static void WaitForLoads(List<LevelId> loaded, int count)
    {
        // RunUntil stops once enough loads are recorded, and the extra second that follows must
        // bring no further load, so the count is exact.
        Assert.True(EngineHost.RunUntil(() => loaded.Count >= count, 600));
        EngineHost.RunSeconds(1);
        Assert.Equal(count, loaded.Count);
    }

    /// <summary>What a flight's landing (ObstacleStartLevel at the house, ObstacleFlyBack at home) does at its end.</summary>
    private static void Land(CycleController cycle)
    {
        // Only one action is expected to be Started, and First throws if none is.
        cycle.GameCycle.Values.First(action => action.State == ActionState.Started).State = ActionState.Finished;
        cycle.PlayNextAction();
    }

    private static bool IsActive(LevelId level) => SceneManager.GetActiveScene().name == level.ToString();

    /// <summary>Runs until a main menu other than the given one has loaded and started.</summary>
    private static MainMenuScene WaitForMenu(MainMenuScene previous)
    {
        // Comparing with the previous MainMenuScene object waits for a fresh menu even when the
        // active scene was already MainMenu.
        Assert.True(EngineHost.RunUntil(() => GameScenes.MainMenu != previous && IsActive(LevelId.MainMenu), 300));
        EngineHost.RunFrame();
        return GameScenes.MainMenu;
    }
}
