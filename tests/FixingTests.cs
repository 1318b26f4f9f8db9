using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FixingTests
{
    private static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void RepairTakesOutBrokenPartsCleansDirtInstallsNewPartsAndGoesBackToThePreview()
    {
        var cycle = BootToMiniGame(() => PlayerPrefs.SetString("MiniGame.LastScheme", "111111"));
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.BaseFixingRoom.ToString(), 600));
        var room = GameScenes.FixingRoom;
        EngineHost.RunSeconds(1.5f);

        var scheme = PlayerPrefs.GetString("MiniGame.LastScheme");
        Assert.NotEqual("111111", scheme);
        Assert.Equal(scheme.Count(c => c != '0'), room.Plate.Tiles.Count);
        var broken = room.Controller.RadioComponents.Where(p => p.State == BreakState.Broken).ToList();
        var dirty = room.Controller.RadioComponents.Where(p => p.State == BreakState.Dirty).ToList();
        Assert.Equal(new[] { ToolId.ScrewDriver, ToolId.SolderIron }, broken.Select(p => p.FixingToolId).OrderBy(t => t));
        Assert.NotEmpty(dirty);
        Assert.Equal(new[] { "ScrewDriver", "SolderIron", "Sponge" }, BarItems(room));
        Assert.Equal(room.ToolBar.Slots.Select(s => s.DragItem.gameObject), room.Tutorial._tutorialGameObjects);

        var screwed = broken.Single(p => p.FixingToolId == ToolId.ScrewDriver);
        UseTool(room, "SolderIron", screwed, 1f);
        Assert.Equal(BreakState.Broken, screwed.State);

        foreach (var part in broken)
        {
            var socket = part.SocketNode;
            UseTool(room, part.FixingToolId.ToString(), part, 2.5f);
            Assert.Equal(BreakState.Stolen, part.State);
            Assert.True(socket.IsFree);
            Assert.Equal(1.5f, room.TrashBox.transform.localPosition.y, 2);
            Drag(room, part, room.TrashBox.transform.position);
            Assert.Equal(BreakState.Installion, part.State);
            Assert.False(part.gameObject.activeSelf);
        }

        foreach (var part in dirty)
        {
            UseTool(room, "Sponge", part, 3.5f);
            Assert.Equal(BreakState.Fixed, part.State);
        }

        Assert.Equal(broken.Select(p => p.name).OrderBy(n => n), BarItems(room).OrderBy(n => n));
        foreach (var part in broken)
        {
            Drag(room, part, part.SocketNode.transform.position);
            Assert.Equal(BreakState.Installed, part.State);
            Assert.Equal(part.Type, part.transform.parent.GetComponent<ComponentNode>().Type);
        }

        foreach (var part in broken)
        {
            UseTool(room, part.FixingToolId.ToString(), part, 2.5f);
            Assert.Equal(BreakState.Fixed, part.State);
        }

        Assert.Equal(FixingPhaseId.Complete, room.Controller.FixingPhaseID);
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.FixingItemPreview.ToString(), 600));
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.MiniGame].State);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>Boots, plays the logo, marks the garage and the flight done and plays the next action: the broken appliance's preview.</summary>
    private static CycleController BootToMiniGame(Action seed = null)
    {
        GameBoot.Boot(seed);
        Assert.True(GameBoot.PlayLogo(30));
        var cycle = GameBoot.Container.Resolve<CycleController>();
        cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished;
        cycle.GameCycle[GameActionId.FlyToAppliance].State = ActionState.Finished;
        cycle.PlayNextAction();
        Assert.True(EngineHost.RunUntil(() => Scene == LevelId.FixingItemPreview.ToString(), 600));
        return cycle;
    }

    private static string[] BarItems(FixingRoomScene room)
    {
        return room.ToolBar.Slots.Select(s => s.DragItem.name).ToArray();
    }

    /// <summary>Takes the tool from the bar, holds it on the part for the given time, then lifts the finger.</summary>
    private static void UseTool(FixingRoomScene room, string tool, Component part, float seconds)
    {
        var item = Press(room, room.ToolBar.Slots.Single(s => s.DragItem.name == tool).DragItem.transform.position);
        Assert.NotNull(item);
        Move(room, item, part.transform.position);
        EngineHost.RunSeconds(seconds);
        item.SimulateRelease();
        EngineHost.RunSeconds(1f);
    }

    /// <summary>Presses the item at its place, drags it to the point and lets it go there.</summary>
    private static void Drag(FixingRoomScene room, Component target, Vector3 to)
    {
        var item = Press(room, target.transform.position);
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
        var hit = Physics.RaycastAll(room.Camera.ScreenPointToRay(screen), 100f).FirstOrDefault();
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
