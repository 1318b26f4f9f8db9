/*
 * Plays the helicopter wash room by simulated touch. StartWash forces the game cycle into the wash
 * and retries until the wanted friend stands in the room. From there the tests pull tools from the
 * first toolbar slot (SlotTool, WaitForTool) and drive each one with Press, then Hold any number
 * of times, then Release. Press sets both the mouse state and the tk2dUIItem's simulated down.
 * Hold moves the finger frame by frame so that the tool's working point rests on a target until a
 * condition holds. Private fields of the scene objects are read through GameBoot.GetField to check
 * the state that the gameplay does not expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WashTests
{
    [Fact]
    public void BranchesGoToTheTrashThenEachToolWashesItsLayerAndTheWashEndsAtThePreview()
    {
        // With branches enabled, the wash has to begin with the pliers clearing them away.
        var cycle = StartWash(branches: true);
        var wash = GameScenes.Wash;
        var branches = GameBoot.GetField<List<BaseBreakable>>(wash.Controller, "_branches");
        Assert.Equal(2, branches.Count);

        var pliers = SlotTool<MechanicHandTool>();
        Assert.NotNull(pliers);
        // A branch that has been picked up is reparented to this working point, which is how the
        // loop detects the grab.
        var tip = GameBoot.GetField<Transform>(pliers, "InteractivPoint");
        foreach (var branch in branches)
        {
            // Before each branch the first slot must still hold the pliers, since the later tools
            // only come after every branch is gone.
            Assert.IsType<MechanicHandTool>(SlotTool<BaseFixingTool>());
            var spot = branch.transform.position;
            // The backdrop gives the tool's ray a collider behind the helicopter, and it is added
            // again on every pass.
            TestSupport.AddBackdrop(wash.Heli.transform);
            Press(pliers);
            Assert.True(Hold(pliers, spot, () => branch.transform.parent == tip, 60));
            // The pliers close on the branch before it is carried off.
            Hold(pliers, spot, () => false, 10);
            // The branch is dragged over the trash box until it is deactivated, and the pause
            // after the release lets the pliers settle before the next branch.
            Assert.True(Hold(pliers, wash.TrashBox.transform.position, () => !branch.gameObject.activeSelf, 60));
            Release(pliers);
            EngineHost.RunSeconds(0.4f);
        }

        // Each tool lets go by itself once its layer is full or gone, and the next tool comes.
        var soap = WaitForTool<SoapTool>();
        TestSupport.AddBackdrop(wash.Heli.transform);
        Press(soap);
        Hold(soap, wash.Heli.transform.position, () => false, 5);
        // The bottle slips off the helicopter for a frame and comes back: it sprays on.
        Hold(soap, new Vector3(-7, -4, 0), () => false, 1);
        // The soap layer is done once the tool lets go by itself (IsHold turns false) within 90
        // frames. The suds sprite must then be almost fully opaque.
        Assert.True(Hold(soap, wash.Heli.transform.position, () => !soap.IsHold, 90));
        Release(soap);
        var suds = GameBoot.GetField<SoapSudsHeliCooper>(wash.Controller, "_soapSuds");
        Assert.True(GameBoot.GetField<List<SVGImporter.SVGRenderer>>(suds, "_sprite")[0].color.a >= 0.99f);

        var sponge = WaitForTool<WashSpongeTool>();
        TestSupport.AddBackdrop(wash.Heli.transform);
        Press(sponge);
        Assert.True(Hold(sponge, wash.Heli.transform.position, () => !sponge.IsHold, 90));
        Release(sponge);

        var kercher = WaitForTool<KercherTool>();
        var foam = GameBoot.GetField<FoamHeliCooper>(wash.Controller, "_foam");
        var foamSystems = new[] { "_cabine", "_nose", "_roof", "_tail" }.Select(f => GameBoot.GetField<ParticleSystem>(foam, f)).ToList();
        // The foam stopped growing when the sponge's phase ended.
        Assert.All(foamSystems, s => Assert.False(s.isPlaying));
        // Setting each foam system to 150 particles stands in for foam still on the helicopter, so
        // the washer must keep working until the count drops to zero.
        foamSystems.ForEach(s => s.particleCount = 150);
        var jet = GameBoot.GetField<List<SpriteRenderer>>(kercher, "_water")[0];
        TestSupport.AddBackdrop(wash.Heli.transform);
        Press(kercher);
        // The jet should be fully opaque after 15 frames over the helicopter and fully faded after
        // 15 frames off it; the comparisons are to two decimal places.
        Hold(kercher, new Vector3(-7, -4, 0), () => false, 10);
        Hold(kercher, wash.Heli.transform.position, () => false, 15);
        Assert.Equal(1f, jet.color.a, 2);
        // While the jet sprays, every foam system's first trigger collider must be the washer's
        // water collider.
        Assert.All(foamSystems, s => Assert.Same(kercher.WaterCollider, s.trigger.GetCollider(0)));
        Hold(kercher, new Vector3(-7, -4, 0), () => false, 15);
        Assert.Equal(0f, jet.color.a, 2);
        // The jet's collider takes the foam's particles away.
        foamSystems.ForEach(s => s.particleCount = 0);
        Assert.True(Hold(kercher, wash.Heli.transform.position, () => !kercher.IsHold, 30));
        Release(kercher);

        var blower = WaitForTool<AirBlowerTool>();
        TestSupport.AddBackdrop(wash.Heli.transform);
        Press(blower);
        Assert.True(Hold(blower, wash.Heli.transform.position, () => !blower.IsHold, 90));
        Release(blower);
        Assert.All(wash.CleanEffect, e => Assert.True(e.isPlaying));
        // After the blower, the last-play times are stored as JSON keyed by friend, and the entry
        // for Simka must be less than a minute old. The cleaning action stays Started until the
        // scene turns to the preview.
        var lastPlay = JsonConvert.DeserializeObject<Dictionary<FixiFriendId, DateTime>>(PlayerPrefs.GetString("Game.LastPlayDateTimes"));
        Assert.True(DateTime.Now - lastPlay[FixiFriendId.Simka] < TimeSpan.FromMinutes(1));
        Assert.Equal(ActionState.Started, cycle.GameCycle[GameActionId.CleaningHeli].State);

        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.FixingItemPreview.ToString(), 600));
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.CleaningHeli].State);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WithoutBranchesTheWashStartsAtTheSoapAndAToolDroppedAwayGoesBackToItsSlot()
    {
        StartWash(branches: false);
        var wash = GameScenes.Wash;
        Assert.Empty(GameBoot.GetField<List<BaseBreakable>>(wash.Controller, "_branches"));
        var soap = SlotTool<SoapTool>();
        Assert.NotNull(soap);
        // A tool dropped away from the helicopter must return to this slot at local (0, 0, -0.1),
        // with the soap phase still current and the suds at 1.
        var slot = wash.ToolBar.Slots[0].transform;

        Press(soap);
        Hold(soap, new Vector3(-7, -4, 0), () => false, 30);
        Assert.True(Vector3.Distance(slot.position, soap.transform.position) > 3);
        Release(soap);
        EngineHost.RunSeconds(1f);

        Assert.Same(slot, soap.transform.parent);
        Assert.Equal(new Vector3(0, 0, -0.1f), soap.transform.localPosition);
        Assert.Same(soap, SlotTool<SoapTool>());
        Assert.Equal((int)ToolId.Soap, GameBoot.GetField<int>(wash.Controller, "_currentPhase"));
        var suds = GameBoot.GetField<SoapSudsHeliCooper>(wash.Controller, "_soapSuds");
        Assert.Equal(1f, suds.CurrentLifePoints);
        Assert.True(soap.GetComponent<BoxCollider>().enabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData("Nolik", "v_nolik_15", "v_simka_4")]
    [InlineData("Simka", "v_simka_4", "v_nolik_15")]
    public void TheWashRoomFriendSpeaksItsOwnLineWhenALayerIsDone(string friend, string line, string otherLine)
    {
        // Each named friend must speak its own line once the soap layer is done, and the other
        // friend's line must not play.
        StartWash(branches: false, friend);
        var sounds = GameBoot.Container.Resolve<SoundManager>();
        var soap = SlotTool<SoapTool>();
        Press(soap);
        Assert.True(Hold(soap, GameScenes.Wash.Heli.transform.position, () => !soap.IsHold, 90));
        Release(soap);
        Assert.True(EngineHost.RunUntil(() => sounds.IsPlayed(line), 60));
        Assert.False(sounds.IsPlayed(otherLine));
    }

    /// <summary>
    /// Plays up to the wash as the cycle gets there: every earlier action finished, the friend
    /// picked in the garage, branches left (or not) by the flight's storm, then the next action,
    /// again (as for an unfinished wash) until the wash room shows the wanted friend, if one is named.
    /// </summary>
    private static CycleController StartWash(bool branches, string friend = null)
    {
        var container = GameBoot.Boot();
        GameBoot.PlayLogo(30);
        var cycle = container.Resolve<CycleController>();
        // Marking every other action finished leaves the cleaning as the only unfinished action,
        // so PlayNextAction leads to the wash room.
        foreach (var action in cycle.GameCycle.Where(a => a.Key != GameActionId.CleaningHeli))
        {
            action.Value.State = ActionState.Finished;
        }

        cycle.CurrentFixiFriend = FixiFriendId.Simka;
        cycle.CurrentHeli.PollutedByBranches = branches;
        // The room's friend is read from its animations, not from CurrentFixiFriend, so the wash
        // is replayed (up to 30 times) until the wanted one shows. Each try waits for a new wash
        // scene whose toolbar has one slot.
        for (var i = 0; i < 30; i++)
        {
            var last = GameScenes.Wash;
            cycle.PlayNextAction();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.HeliWashRoom.ToString()
                && GameScenes.Wash != last && GameScenes.Wash.ToolBar.Slots.Count == 1, 600));
            EngineHost.RunSeconds(1f);
            var friends = GameBoot.GetField<FixiNpcAnimations>(GameScenes.Wash.Controller, "_npcAnimations");
            if (friend == null || GameBoot.GetField<Npc2D>(friends, "_currentNpc").name == friend)
            {
                return cycle;
            }
        }

        throw new InvalidOperationException("the wash room never showed " + friend);
    }

    private static T SlotTool<T>() where T : DragItem
    {
        // This returns null when the toolbar is empty or the first slot holds a different tool
        // type.
        return GameScenes.Wash.ToolBar.Slots.Count > 0 ? GameScenes.Wash.ToolBar.Slots[0].DragItem as T : null;
    }

    private static T WaitForTool<T>() where T : DragItem
    {
        Assert.True(EngineHost.RunUntil(() => SlotTool<T>() != null && SlotTool<T>().GetComponent<BoxCollider>().enabled, 120));
        EngineHost.RunSeconds(0.5f);
        return SlotTool<T>();
    }

    /// <summary>A finger goes down on the tool where it lies.</summary>
    private static void Press(DragItem tool)
    {
        Assert.True(tool.GetComponent<BoxCollider>().enabled);
        // The tool's world position is converted to screen space so that the mouse state and the
        // simulated tk2dUIItem press get the same point.
        var screen = GameScenes.Wash.Camera.WorldToScreenPoint(tool.transform.position);
        Input.SetMousePosition(screen);
        Input.SetMouseButton(0, true);
        tool.GetComponent<tk2dUIItem>().SimulateDown(screen);
    }

    /// <summary>
    /// Moves the finger, frame by frame, so that the tool's working point rests on the target,
    /// until the condition holds or the frames run out.
    /// </summary>
    private static bool Hold(DragItem tool, Vector3 target, Func<bool> until, int frames)
    {
        var tip = GameBoot.GetField<Transform>(tool, "InteractivPoint");
        var item = tool.GetComponent<tk2dUIItem>();
        return EngineHost.RunUntil(() =>
        {
            // The finger is shifted by the tip's offset from the tool's origin. For example, with
            // the tip one unit right of the origin and a target at (0, 0, 0), the tool goes to
            // (-1, 0, 0). The offset is recomputed every frame in case the tip moves.
            var screen = GameScenes.Wash.Camera.WorldToScreenPoint(target - (tip.position - tool.transform.position));
            Input.SetMousePosition(screen);
            item.SimulateMove(screen);
            // The condition is checked after the move in the same frame, and Hold returns false if
            // it still fails when the frames run out.
            return until();
        }, frames);
    }

    private static void Release(DragItem tool)
    {
        Input.SetMouseButton(0, false);
        tool.GetComponent<tk2dUIItem>().SimulateRelease(false);
    }
}
