/*
 * Plays the repair mini-game end to end in the booted game. Each test seeds PlayerPrefs, reaches
 * the appliance preview through the main menu, waits for the fixing room, and then acts on it with
 * simulated presses, moves and releases on tk2dUI items found by raycasting from the room camera.
 * The input helpers run in a fixed order: Press puts a finger down, Move carries it, the caller
 * waits, and the item is released. Frames run between these steps so that the scene's update code
 * sees each input. The assertions follow part break states, tool bar contents, the order of popups
 * and the active scene name, and most tests finish by requiring that no exception was logged.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FixingTests
{
    /// <summary>
    /// Compared with LevelId.ToString() throughout to tell which level is loaded.
    /// </summary>
    private static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void RepairTakesOutBrokenPartsCleansDirtInstallsNewPartsAndGoesBackToThePreview()
    {
        // The seeded scheme is stored as the last one played. The assertion after loading checks
        // that the room chose a different scheme.
        var cycle = BootToMiniGame(() => PlayerPrefs.SetString("MiniGame.LastScheme", "111111"));
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.BaseFixingRoom.ToString(), 600));
        var room = GameScenes.FixingRoom;
        EngineHost.RunSeconds(1.5f);
        TestSupport.AddBackdrop(room.Plate.transform);

        var scheme = PlayerPrefs.GetString("MiniGame.LastScheme");
        Assert.NotEqual("111111", scheme);
        // Each non-zero character in the scheme gives one tile, so "111011" would give five tiles.
        Assert.Equal(scheme.Count(c => c != '0'), room.Plate.Tiles.Count);
        var broken = room.Controller.RadioComponents.Where(p => p.State == BreakState.Broken).ToList();
        var dirty = room.Controller.RadioComponents.Where(p => p.State == BreakState.Dirty).ToList();
        // Exactly two parts are broken: one needs the screwdriver and the other the soldering
        // iron. The tool ids are sorted by enum order so they can be compared with the expected
        // array.
        Assert.Equal(new[] { ToolId.ScrewDriver, ToolId.SolderIron }, broken.Select(p => p.FixingToolId).OrderBy(t => t));
        Assert.Equal(2, dirty.Count);
        Assert.Equal(new[] { "ScrewDriver", "SolderIron", "Sponge" }, BarItems(room));
        // The tutorial highlights the bar's drag items themselves, in slot order.
        Assert.Equal(room.ToolBar.Slots.Select(s => s.DragItem.gameObject), room.Tutorial._tutorialGameObjects);

        var screwed = broken.Single(p => p.FixingToolId == ToolId.ScrewDriver);
        // Using the wrong tool: holding the soldering iron on the screwed part for a second leaves
        // it broken.
        UseTool(room, "SolderIron", screwed, 1f);
        Assert.Equal(BreakState.Broken, screwed.State);

        foreach (var part in broken)
        {
            var socket = part.SocketNode;
            // The matching tool held for 2.5 seconds takes the part out, which frees its socket.
            UseTool(room, part.FixingToolId.ToString(), part, 2.5f);
            Assert.Equal(BreakState.Stolen, part.State);
            Assert.True(socket.IsFree);
            // Before the part is dropped, the trash box must have risen to local y 1.5, checked to
            // two decimals.
            Assert.Equal(1.5f, room.TrashBox.transform.localPosition.y, 2);
            // Dropping the removed part on the trash box moves it to Installion and hides it.
            Drag(room, part, room.TrashBox.transform.position);
            Assert.Equal(BreakState.Installion, part.State);
            Assert.False(part.gameObject.activeSelf);
        }

        foreach (var part in dirty)
        {
            // Holding the sponge on a dirty part for 3.5 seconds takes it straight to Fixed.
            UseTool(room, "Sponge", part, 3.5f);
            Assert.Equal(BreakState.Fixed, part.State);
        }

        // Once the broken parts are in the trash, the bar offers replacements named after them;
        // order is ignored.
        Assert.Equal(broken.Select(p => p.name).OrderBy(n => n), BarItems(room).OrderBy(n => n));
        foreach (var part in broken)
        {
            // Dragging each replacement onto its original socket installs it, and the node it is
            // now parented to must have the same type as the part.
            Drag(room, part, part.SocketNode.transform.position);
            Assert.Equal(BreakState.Installed, part.State);
            Assert.Equal(part.Type, part.transform.parent.GetComponent<ComponentNode>().Type);
        }

        foreach (var part in broken)
        {
            // An installed part needs its tool once more before it counts as fixed.
            UseTool(room, part.FixingToolId.ToString(), part, 2.5f);
            Assert.Equal(BreakState.Fixed, part.State);
        }

        // With every part fixed, the phase is Complete, and the game returns to the preview by
        // itself and marks the mini-game action finished.
        Assert.Equal(FixingPhaseId.Complete, room.Controller.FixingPhaseID);
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.FixingItemPreview.ToString(), 600));
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.MiniGame].State);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PreviewShowsTheBrokenApplianceLeadsToTheRoomAndAfterTheRepairShowsCheckWinRateThenTheNextAction()
    {
        var cycle = BootToMiniGame(() => PlayerPrefs.SetInt("CompletedCycleCount", 1));
        // The time at which the preview appears, used to measure how long it stays before the room
        // loads.
        var shownAt = Time.time;
        EngineHost.RunFrames(2);
        var appliance = UnityEngine.Object.FindObjectOfType<BaseAppliance>();
        // Before the repair, the appliance shows its broken look. Both look objects are read from
        // private fields by name.
        Assert.True(GameBoot.GetField<GameObject>(appliance, "BreakState").activeSelf);
        Assert.False(GameBoot.GetField<GameObject>(appliance, "CleanState").activeSelf);
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.BaseFixingRoom.ToString(), 600));
        // The preview must stay on screen for between 6 and 9 seconds before the room loads.
        Assert.InRange(Time.time - shownAt, 6f, 9f);

        // Skips the repair itself: the mini-game is marked finished and the preview is loaded
        // directly.
        cycle.GameCycle[GameActionId.MiniGame].State = ActionState.Finished;
        GameBoot.Container.Resolve<LevelChanger>().StartLoadLevel(LevelId.FixingItemPreview);
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.FixingItemPreview.ToString(), 600));
        EngineHost.RunFrames(2);
        appliance = UnityEngine.Object.FindObjectOfType<BaseAppliance>();
        Assert.True(GameBoot.GetField<GameObject>(appliance, "CleanState").activeSelf);
        var popups = GameBoot.Container.Resolve<PopupManager>();
        // After a finished repair, the preview opens the win popup and the label is at unit scale.
        Assert.True(EngineHost.RunUntil(() => popups.IsAnyPopupsOpened, 600));
        Assert.Equal(PopupId.Win, popups.LastPopupId);
        Assert.Equal(Vector3.one, GameScenes.FixingPreview.DawLabel.transform.localScale);

        // Closing the win popup leads to the rate popup while the scene stays on the preview.
        CloseTopPopup(popups);
        Assert.True(EngineHost.RunUntil(() => popups.IsAnyPopupsOpened, 100));
        Assert.Equal(PopupId.Rate, popups.LastPopupId);
        Assert.Equal(LevelId.FixingItemPreview.ToString(), Scene);
        Assert.True(EngineHost.RunUntil(() => tk2dUIManager.Instance.InputEnabled, 100));
        // Closing the rate popup brings up a dialog. After it is answered with Yes, the next
        // action, the city flight, loads.
        Assert.True(GameBoot.Tap(popups.GetComponentInChildren<PopupRate>().transform.Find("CloseButton")));
        MNPopup.Current.Pick("Yes");
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.CityFly.ToString(), 600));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FixedPreviewSkipsTheRatePopupOnceVotedAndPlaysTheNextAction()
    {
        GameBoot.Boot(() => PlayerPrefs.SetInt("CompletedCycleCount", 5));
        Assert.True(GameBoot.PlayLogo(30));
        var cycle = GameBoot.Container.Resolve<CycleController>();
        // Marks all three earlier actions finished, so loading the preview goes straight to the
        // state after the repair.
        foreach (var step in new[] { GameActionId.ConstructHeli, GameActionId.FlyToAppliance, GameActionId.MiniGame })
        {
            cycle.GameCycle[step].State = ActionState.Finished;
        }

        // The player has rated the game from the settings.
        TestSupport.TapInSettings("Rate");
        // Rating from the settings turns voting off.
        Assert.False(GameBoot.Container.Resolve<RateController>().IsVotingAvailable.Value);
        var popups = GameBoot.Container.Resolve<PopupManager>();
        var shown = new System.Collections.Generic.List<PopupId>();
        // Records every popup shown from this point on, so the final check proves that only the
        // win popup appeared.
        popups.OnPopupShow += shown.Add;
        GameBoot.Container.Resolve<LevelChanger>().StartLoadLevel(LevelId.FixingItemPreview);
        Assert.True(EngineHost.RunUntil(() => popups.IsAnyPopupsOpened, 900));
        CloseTopPopup(popups);
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.CityFly.ToString(), 600));
        Assert.Equal(new[] { PopupId.Win }, shown);
    }

    [Fact]
    public void MiniGameEndRewardsTheLowestPartOfTheFirstHeliNotFullAndClosingThePopupEndsTheGame()
    {
        // Seeds two helis: Standart with progress 4, 4, 3 and Sport with 1, 2, 1, each with four
        // palettes.
        var cycle = BootToMiniGame(() => PlayerPrefs.SetString("Game.HeliPartsData",
            "[{\"Name\":\"Standart\",\"CabineProgress\":4,\"NoseProgress\":4,\"TailProgress\":3,\"PalletesCount\":4}," +
            "{\"Name\":\"Sport\",\"CabineProgress\":1,\"NoseProgress\":2,\"TailProgress\":1,\"PalletesCount\":4}]"));
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.BaseFixingRoom.ToString(), 600));
        var popups = GameBoot.Container.Resolve<PopupManager>();

        // Ends the mini-game at once instead of playing it.
        GameScenes.FixingRoom.MiniGame.End();
        Assert.True(EngineHost.RunUntil(() => popups.IsAnyPopupsOpened, 100));
        Assert.Equal(PopupId.NewHeliPart, popups.LastPopupId);
        var shown = popups.GetComponentInChildren<HeliPart>();
        // Standart is the first heli that is not full, and its lowest part is the tail at 3. The
        // popup shows the tail in palette 3, which is the tail's progress before the reward.
        Assert.Equal((HeliPartId.Tail, 3), (shown.HeliPartId, shown.Custom.CurrentPallete));
        Assert.Equal("Standart", PlayerPrefs.GetString("LastRewardedHeliName"));
        EngineHost.RunSeconds(0.5f);

        CloseTopPopup(popups);
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.CityFly.ToString(), 600));
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.MiniGame].State);
        Assert.Empty(EngineHost.Exceptions);

        // The reward is saved: the app started again reads it.
        GameBoot.Boot(keepPrefs: true);
        var saved = GameBoot.Container.Resolve<GameData>().HeliPartsData;
        Assert.Equal(new[] { 4, 4, 4, 1, 2, 1 }, saved.SelectMany(h => new[] { h.CabineProgress, h.NoseProgress, h.TailProgress }));
    }

    [Fact]
    public void MiniGameEndWithEveryHeliFullEndsTheGameWithNoReward()
    {
        // Seeds a single heli that is full at 4, 4, 4, with the reward flag set.
        var cycle = BootToMiniGame(() =>
        {
            PlayerPrefs.SetString("Game.HeliPartsData",
                "[{\"Name\":\"Standart\",\"CabineProgress\":4,\"NoseProgress\":4,\"TailProgress\":4,\"PalletesCount\":4}]");
            PlayerPrefs.SetInt("RewardHeliExist", 1);
        });
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.BaseFixingRoom.ToString(), 600));
        var shown = new System.Collections.Generic.List<PopupId>();
        GameBoot.Container.Resolve<PopupManager>().OnPopupShow += shown.Add;

        GameScenes.FixingRoom.MiniGame.End();
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.CityFly.ToString(), 600));
        // No popup appears, and the reward flag is cleared.
        Assert.Empty(shown);
        Assert.Equal(0, PlayerPrefs.GetInt("RewardHeliExist"));
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.MiniGame].State);
    }

    [Fact]
    public void TheLastSessionsOnlySchemeStillMakesABoardAndABreakCountOfTheWholeBoardBreaksEachPartOnce()
    {
        // The saved scheme equals the only scheme in the replacement config registered below, so
        // the room has no other scheme to choose.
        BootToMiniGame(() => PlayerPrefs.SetString("MiniGame.LastScheme", "111011"));
        EngineHost.RegisterResource("Configs/ShemesData", new TextAsset("[\"111011\"]"));
        var build = GameBoot.SceneBuilders[LevelId.BaseFixingRoom.ToString()];
        // Wraps the room's scene builder so that, after the normal build, the break count is set
        // to 10 through a private field.
        GameBoot.SceneBuilders[LevelId.BaseFixingRoom.ToString()] = root =>
        {
            build(root);
            GameBoot.SetField(GameScenes.FixingRoom.Controller, "_breakComponentCount", 10);
        };
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.BaseFixingRoom.ToString(), 600));

        var room = GameScenes.FixingRoom;
        // "111011" has five non-zero characters, so the board has five tiles.
        Assert.Equal(5, room.Plate.Tiles.Count);
        var broken = room.Controller.RadioComponents;
        // Ten distinct broken parts mean no part was chosen twice.
        Assert.Equal(10, broken.Distinct().Count());
        // Each broken part sits in a node, and the controller's active nodes are exactly those
        // nodes in the same order.
        Assert.Equal(broken.Select(p => p.transform.parent.GetComponent<ComponentNode>()), room.Controller.ActiveNodes);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>Taps the close button of the top popup once its show animation lets input through.</summary>
    private static void CloseTopPopup(PopupManager popups)
    {
        Assert.True(EngineHost.RunUntil(() => tk2dUIManager.Instance.InputEnabled, 100));
        // The last close button in child order is taken to belong to the popup on top.
        Assert.True(GameBoot.Tap(popups.GetComponentsInChildren<PopupCloseButton>().Last()));
    }

    /// <summary>Boots, plays the logo, marks the garage and the flight done and presses the menu's play button: the broken appliance's preview.</summary>
    private static CycleController BootToMiniGame(Action seed = null)
    {
        GameBoot.Boot(seed);
        Assert.True(GameBoot.PlayLogo(30));
        var cycle = GameBoot.Container.Resolve<CycleController>();
        cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished;
        cycle.GameCycle[GameActionId.FlyToAppliance].State = ActionState.Finished;
        // Repeats the tap inside RunUntil until it succeeds, so the test does not depend on when
        // the menu becomes tappable.
        Assert.True(EngineHost.RunUntil(() => GameBoot.Tap(GameScenes.MainMenu.Play), 600));
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.FixingItemPreview.ToString(), 600));
        return cycle;
    }

    private static string[] BarItems(FixingRoomScene room)
    {
        // Names of the drag items in slot order.
        return room.ToolBar.Slots.Select(s => s.DragItem.name).ToArray();
    }

    /// <summary>Takes the tool from the bar, holds it on the part for the given time, then lifts the finger.</summary>
    private static void UseTool(FixingRoomScene room, string tool, Component part, float seconds)
    {
        // Presses the drag item in the slot whose item name matches the tool.
        var item = Press(room, room.ToolBar.Slots.Single(s => s.DragItem.name == tool).DragItem.transform.position);
        Assert.NotNull(item);
        Move(room, item, part.transform.position);
        // How long the tool is held on the part decides the outcome; callers pass 1, 2.5 or 3.5
        // seconds.
        EngineHost.RunSeconds(seconds);
        item.SimulateRelease();
        // Waits a second after the release before the caller checks any state.
        EngineHost.RunSeconds(1f);
    }

    /// <summary>Presses the item at its place, drags it to the point and lets it go there.</summary>
    private static void Drag(FixingRoomScene room, Component target, Vector3 to)
    {
        var item = Press(room, target.transform.position);
        // The press must land on the target object itself; if another collider is in front, the
        // test fails.
        Assert.Same(target.gameObject, item?.gameObject);
        Move(room, item, to);
        EngineHost.RunFrames(3);
        item.SimulateRelease();
        EngineHost.RunSeconds(1f);
    }

    /// <summary>A finger down on the point: the first collider a ray from the camera meets takes the press, if it is an item.</summary>
    private static tk2dUIItem Press(FixingRoomScene room, Vector3 world)
    {
        var screen = room.Camera.WorldToScreenPoint(world);
        Input.SetMousePosition(screen);
        // RaycastAll does not return hits in any fixed order, so they are sorted by distance. With
        // no hit, the default RaycastHit has a null collider.
        var hit = Physics.RaycastAll(room.Camera.ScreenPointToRay(screen), 100f).OrderBy(h => h.distance).FirstOrDefault();
        // Only the nearest collider counts. If it has no tk2dUIItem, nothing is pressed, even when
        // an item lies behind it.
        var item = hit.collider == null ? null : hit.collider.GetComponent<tk2dUIItem>();
        item?.SimulateDown(screen);
        EngineHost.RunFrames(1);
        return item;
    }

    private static void Move(FixingRoomScene room, tk2dUIItem item, Vector3 world)
    {
        var screen = room.Camera.WorldToScreenPoint(world);
        Input.SetMousePosition(screen);
        item.SimulateMove(screen);
        EngineHost.RunFrames(2);
    }
}
