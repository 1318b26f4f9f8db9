using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GarageTests
{
    [Fact]
    public void BuildingInstallsDraggedPartsPhaseByPhaseThenFitsRoofAndChassisAndShowsTheFriends()
    {
        var cycle = LoadGarage();
        var garage = GameScenes.Garage;
        var sound = GameBoot.Container.Resolve<SoundManager>();
        Assert.All(garage.Slots, s => Assert.EndsWith("/Cabine", s.GetCurrentHeliPart.ResourcePath));

        var part = garage.Slots[0].GetCurrentHeliPart;
        Drag(part, garage.Heli.GetDetailNode(HeliPartId.Cabine).position);
        Assert.True(sound.IsPlayed("s_heliAssemble_partInstalled"));
        EngineHost.RunSeconds(0.2f);
        Assert.Same(part, garage.Heli.Parts[HeliPartId.Cabine]);
        Assert.Same(garage.Heli.GetDetailNode(HeliPartId.Cabine), part.transform.parent);
        Assert.Equal(part.ResourcePath, cycle.CurrentHeli.Parts[HeliPartId.Cabine]);
        Assert.Equal(part.Custom.CurrentPallete, cycle.CurrentHeli.Palletes[HeliPartId.Cabine]);
        Assert.True(TestSupport.GetField<ParticleSystem>(garage.Weld, "_weldEffect").isPlaying);
        Assert.True(sound.IsPlayed("s_heliAssemble_partSoldering"));
        EngineHost.RunSeconds(1.5f);
        Assert.NotNull(garage.Slots[0].GetCurrentHeliPart);
        Assert.NotSame(part, garage.Slots[0].GetCurrentHeliPart);

        foreach (var phase in new[] { HeliPartId.Nose, HeliPartId.Tail })
        {
            Assert.False(Tap(garage.GotoFriend));
            Assert.True(Tap(garage.Next));
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(phase, garage.Phase.CurrentPhase);
            Assert.All(garage.Slots, s => Assert.EndsWith("/" + phase, s.GetCurrentHeliPart.ResourcePath));
            Assert.False(Tap(garage.Next));
            Drag(garage.Slots[1].GetCurrentHeliPart, garage.Heli.GetDetailNode(phase).position);
            EngineHost.RunSeconds(1.5f);
            Assert.NotNull(garage.Heli.Parts[phase]);
        }

        Assert.False(Tap(garage.Next));
        Assert.True(Tap(garage.GotoFriend));
        EngineHost.RunSeconds(3f);
        Assert.False(garage.Slots[0].transform.parent.gameObject.activeSelf);
        Assert.NotNull(garage.Heli.GetDetailNode(HeliPartId.Roof).GetComponentInChildren<HeliPart>());
        Assert.NotNull(garage.Heli.GetDetailNode(HeliPartId.Chassis).GetComponentInChildren<HeliPart>());
        EngineHost.RunSeconds(10f);
        Assert.Equal(25f, garage.Camera.transform.position.y, 3);
        Assert.All(garage.Friends, f => Assert.True(OnScreen(GameScenes.Garage.ToScreen(f.transform.position))));
        Assert.Empty(EngineHost.Exceptions);
    }

    private static CycleController LoadGarage(Action afterReset = null)
    {
        var container = GameBoot.Boot(afterReset);
        Assert.True(GameBoot.PlayLogo(30));
        FillPopupDummy(container.Resolve<PopupManager>());
        var cycle = container.Resolve<CycleController>();
        cycle.PlayNextAction();
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.Garage.ToString(), 600));
        EngineHost.RunSeconds(3);
        return cycle;
    }

    /// <summary>A finger down at a screen point: the nearest pressable item under it is pressed.</summary>
    private static tk2dUIItem PressAt(Vector2 screen)
    {
        if (!OnScreen(screen))
        {
            return null;
        }

        Input.SetMousePosition(screen);
        var item = Physics.RaycastAll(GameScenes.Garage.Camera.ScreenPointToRay(screen))
            .Select(h => h.collider.GetComponent<tk2dUIItem>())
            .FirstOrDefault(i => i != null);
        item?.SimulateDown(screen);
        return item;
    }

    /// <summary>A tap on what the finger finds at the component's place on screen; true if that is the component.</summary>
    private static bool Tap(Component target)
    {
        var item = PressAt(GameScenes.Garage.ToScreen(target.transform.position));
        item?.SimulateRelease();
        EngineHost.RunFrames(1);
        return item != null && item.gameObject == target.gameObject;
    }

    private static bool OnScreen(Vector2 screen)
    {
        return screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height;
    }

    private static void Drag(Component part, Vector3 to)
    {
        var item = PressAt(GameScenes.Garage.ToScreen(part.transform.position));
        Assert.Same(part.gameObject, item.gameObject);
        Vector2 target = GameScenes.Garage.ToScreen(to);
        Input.SetMousePosition(target);
        item.SimulateMove(target);
        EngineHost.RunFrames(10);
        item.SimulateRelease();
    }


    /// <summary>
    /// The example's popup camera prefab leaves the dummy's SpriteRenderer blank (too deep for
    /// Prefabs.Create), so every level change records a fade exception: filled here, and the
    /// exceptions of the start dropped.
    /// </summary>
    private static void FillPopupDummy(PopupManager popupManager)
    {
        Prefabs.Fill(TestSupport.GetField<UniversalSprite>(popupManager.PopupCamera, "dummySprite"), 1);
        EngineHost.RunFrames(1);
        EngineHost.Exceptions.Clear();
    }
}
