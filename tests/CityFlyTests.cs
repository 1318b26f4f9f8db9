/*
 * Loads the city flight scene through the game cycle, steers the helicopter with simulated
 * touches, and checks obstacles, effects and the hand-off to the next scene. The layout is random,
 * so LoadFlight reloads the flight until a predicate accepts it. Tests reach obstacles by node
 * index: 0 is the landing base or fly-back point, 2 and 3 hold action obstacles, 4 and 5 simple
 * ones, and 6 the house landing. Which cycle actions are marked finished decides whether the next
 * flight goes out or home. ClearActionObstacle flies up to an action obstacle, arms a weapon and
 * shoots until the obstacle freezes its weapon; it returns the shot count that the theory test
 * checks against each obstacle kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CityFlyTests
{
    [Fact]
    public void FlightOutTakesOffCleanPassesTheObstaclesAndLandsAtTheHouse()
    {
        // beforeLoad runs before every reload, so lastAction holds the saved value that the
        // accepted layout was rolled against.
        var lastAction = 0;
        var scene = LoadFlight(cycle => cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished,
            s => s.Nodes[5].childCount > 0, () => lastAction = PlayerPrefs.GetInt("LastActionObstacle"));
        var cycle = GameBoot.Container.Resolve<CycleController>();
        var action2 = Obstacle<ActionObstacle>(scene, 2);
        var action3 = Obstacle<ActionObstacle>(scene, 3);
        Assert.Equal(ObstacleId.LandingBase, Obstacle<ActionObstacle>(scene, 0).GetObstacleId);
        Assert.Equal(0, scene.Nodes[1].childCount);
        // The first action obstacle must differ from the previous flight's last one, the two must
        // differ from each other, and the second becomes the new saved last one.
        Assert.NotEqual((ObstacleId)lastAction, action2.GetObstacleId);
        Assert.NotEqual(action2.GetObstacleId, action3.GetObstacleId);
        Assert.Equal((int)action3.GetObstacleId, PlayerPrefs.GetInt("LastActionObstacle"));
        Assert.Equal(ObstacleId.SimpleStorm, Obstacle<SimpleObstacle>(scene, 4).GetObstacleId);
        Assert.Equal(ObstacleId.SimpleTree, Obstacle<SimpleObstacle>(scene, 5).GetObstacleId);
        Assert.Equal(ObstacleId.LandingHouse, Obstacle<ActionObstacle>(scene, 6).GetObstacleId);
        // A layout with a tree at node 5 marks the heli as going to be polluted by branches.
        Assert.True(cycle.CurrentHeli.PollutedByBranches);

        // Eight seconds cover the take-off, after which the heli idles at (12, 3).
        EngineHost.RunSeconds(8);
        var heli = scene.Heli.transform;
        Assert.Equal(new Vector2(12, 3), (Vector2)heli.position);
        // Holding the finger above the heli speeds it up and lifts it; after release, its
        // per-frame step falls back below 0.5.
        Hold(scene, 5);
        var startStep = Step(heli);
        EngineHost.RunSeconds(1.5f);
        Assert.True(Step(heli) > startStep + 0.5f && heli.position.y > 3.5f);
        Release(scene);
        EngineHost.RunSeconds(1.5f);
        Assert.True(Step(heli) < 0.5f);

        ClearActionObstacle(scene, action2);
        ClearActionObstacle(scene, action3);
        var dirt = scene.Heli.PlayerHeli.HeliDirt.GetComponentInChildren<SVGImporter.SVGRenderer>();
        // The dirt layer starts fully transparent and must become visible only after the heli
        // passes the point checked next.
        Assert.Equal(0f, dirt.color.a);
        Hold(scene, 0);
        Assert.True(EngineHost.RunUntil(() => heli.position.x > 4 * CityFlyScene.NodeStep - 5, 300));
        EngineHost.RunSeconds(1);
        Assert.True(dirt.color.a > 0 && Step(heli) < 0.2f);
        // Each branch point must end up holding exactly one branch before the flight finishes.
        Assert.True(EngineHost.RunUntil(() => scene.Heli.PlayerHeli.BranchPoints.All(p => p.childCount == 1), 900));
        Assert.True(EngineHost.RunUntil(() => cycle.GameCycle[GameActionId.FlyToAppliance].State == ActionState.Finished, 900));
        Assert.Empty(EngineHost.Exceptions);
        // Finishing FlyToAppliance loads the fixing preview scene and puts MiniGame at Init as the
        // next action.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.FixingItemPreview.ToString(), 300));
        Assert.Equal(ActionState.Init, cycle.GameCycle[GameActionId.MiniGame].State);
    }

    [Fact]
    public void LightningAheadBringsRainAndFog()
    {
        // Reloads until node 4 holds a lightning obstacle, a kind of simple obstacle.
        var scene = LoadFlight(cycle => cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished,
            s => Obstacle<SimpleObstacle>(s, 4) is LightingObstacle);
        var fog = GameBoot.GetField<SpriteRenderer>(Obstacle<LightingObstacle>(scene, 4), "_fog");
        var sounds = GameBoot.Container.Resolve<SoundManager>();
        EngineHost.RunSeconds(8);
        ClearActionObstacle(scene, Obstacle<ActionObstacle>(scene, 2));
        ClearActionObstacle(scene, Obstacle<ActionObstacle>(scene, 3));
        // Until the heli approaches, the fog stays transparent and the rain sound stays off.
        Assert.Equal(0f, fog.color.a);
        Assert.False(sounds.IsPlayed("s_simpleObstacle_storm_rain"));

        Hold(scene, 0);
        // Flying on past the cleared action obstacles fades the fog to full and starts the rain.
        Assert.True(EngineHost.RunUntil(() => fog.color.a >= 0.99f, 300));
        Assert.True(sounds.IsPlayed("s_simpleObstacle_storm_rain"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(ObstacleId.ActionBarrier, ObstacleToolId.TennisGun)]
    [InlineData(ObstacleId.ActionCrows, ObstacleToolId.TennisGun)]
    [InlineData(ObstacleId.ActionCrows, ObstacleToolId.KercherGun)]
    [InlineData(ObstacleId.ActionCrows, ObstacleToolId.AirBlowerGun)]
    [InlineData(ObstacleId.ActionWires, ObstacleToolId.TapeGun)]
    [InlineData(ObstacleId.ActionCrows, ObstacleToolId.KercherGun, false)]
    public void ActionObstacleStopsTheHeliAndIsClearedWithEachWeaponOfItsBar(ObstacleId kind, ObstacleToolId tool, bool handIk = true)
    {
        var scene = LoadFlight(cycle => cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished,
            s => Obstacle<ActionObstacle>(s, 2).GetObstacleId == kind);
        var obstacle = Obstacle<ActionObstacle>(scene, 2);
        EngineHost.RunSeconds(8);
        // Without the IK, the weapon root turns toward the touch instead, so both aiming paths are
        // exercised.
        if (!handIk)
        {
            // A friend whose arm has no IK: the weapon root turns toward the touch instead.
            GameBoot.SetField(scene.Heli.CurrentFlyFriend, "_handIk", null);
            scene.Heli.CurrentFlyFriend.GetComponentInChildren<Anima2D.IkCCD2D>().enabled = false;
        }

        var shots = ClearActionObstacle(scene, obstacle, tool);
        switch (obstacle)
        {
            case BarrierActionObstacle barrier:
                EngineHost.RunSeconds(1);
                // Every shot aimed at the barrier hits it, and once cleared its root slides down
                // to a local height of -11.
                Assert.Equal(barrier.HitCount, shots);
                Assert.Equal(-11f, GameBoot.GetField<Transform>(barrier, "_barrierRoot").localPosition.y, 2);
                break;
            case CrowActionObstacle crows:
                // A ball takes one crow; a jet may sweep others on its way to the first.
                Assert.InRange(shots, tool == ObstacleToolId.TennisGun ? 3 : 1, 3);
                var judas = crows.GetComponentInChildren<BalonObstacleJudas>();
                Assert.True(GameBoot.GetField<BalloonSample>(judas, "_balloon").IsKilled);
                Assert.False(GameBoot.GetField<GameObject>(judas, "_judasIdle").activeSelf);
                Assert.True(GameBoot.GetField<GameObject>(judas, "_judasFly").activeSelf);
                EngineHost.RunSeconds(3);
                Assert.All(GameBoot.GetField<List<Crow>>(crows, "_crows"), c => Assert.False(c.gameObject.activeSelf));
                break;
            default:
                // The wires obstacle takes four taps, and no wire may still be in its breaking
                // state.
                Assert.Equal(2 * 2, shots);
                Assert.All(GameBoot.GetField<List<SingleWire>>(obstacle, "_wires"), w => Assert.False(w.IsBreaking));
                break;
        }

        Hold(scene, 0);
        // Once cleared, the obstacle no longer stops the heli: it must fly more than 5 units past
        // it.
        Assert.True(EngineHost.RunUntil(() => scene.Heli.transform.position.x > obstacle.transform.position.x + 5, 300));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FlightHomeHidesTheGuiFliesItselfThroughTheBaseGateAndLoadsTheWashRoom(bool gate)
    {
        var scene = LoadFlight(cycle =>
        {
            // With these three actions finished, the cycle's next action is the flight home.
            foreach (var id in new[] { GameActionId.ConstructHeli, GameActionId.FlyToAppliance, GameActionId.MiniGame })
            {
                cycle.GameCycle[id].State = ActionState.Finished;
            }

            // The house window's set that the flight out saved.
            PlayerPrefs.SetString("Game.WindowCustomizatuionSet", "00");
        });
        var cycle = GameBoot.Container.Resolve<CycleController>();
        var flyBack = Obstacle<ObstacleFlyBack>(scene, 0);
        // The flight home hides the game GUI.
        Assert.False(scene.Gui.activeSelf);
        var leftDoor = GameBoot.GetField<FixiBaseGate>(flyBack, "_fixiBaseGate").transform.GetChild(0);
        if (!gate)
        {
            // Nulling the gate field makes the fly-back path run without any door to open.
            GameBoot.SetField(flyBack, "_fixiBaseGate", null);
        }

        Hold(scene, 5);
        // Without a gate nothing opens: the heli only lands at the path's end.
        Assert.True(EngineHost.RunUntil(() => gate ? leftDoor.localPosition.x < -2.4f : scene.Heli.transform.position == flyBack.transform.position, 300));
        Assert.Equal(flyBack.transform.position, scene.Heli.transform.position);

        Assert.True(EngineHost.RunUntil(() => cycle.GameCycle[GameActionId.FlyToHome].State == ActionState.Finished, 600));
        // By the time FlyToHome is finished, the door is closed again and the camera is centred on
        // the landing point to one decimal.
        Assert.Equal(0, leftDoor.localPosition.x, 2);
        Assert.Equal(flyBack.transform.position, scene.Heli.transform.position);
        Assert.Equal(flyBack.transform.position.x, scene.Camera.transform.position.x, 1);
        // CleaningHeli becomes the next action, and the wash room scene follows.
        Assert.Equal(ActionState.Init, cycle.GameCycle[GameActionId.CleaningHeli].State);
        Assert.Empty(EngineHost.Exceptions);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.HeliWashRoom.ToString(), 300));
    }

    [Fact]
    public void FlightOutRollsAndSavesTheHouseWindowsSetAndTheFlightHomeShowsIt()
    {
        var scene = LoadFlight(cycle => cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished);
        EngineHost.RunFrame();
        var set = PlayerPrefs.GetString("Game.WindowCustomizatuionSet");
        // The set is two characters: the tint's palette index, then the shown object's index.
        Assert.Equal(2, set.Length);
        Assert.Equal(set, ShownSet(Obstacle<ActionObstacle>(scene, 6)));

        var cycle = GameBoot.Container.Resolve<CycleController>();
        cycle.GameCycle[GameActionId.FlyToAppliance].State = ActionState.Finished;
        cycle.GameCycle[GameActionId.MiniGame].State = ActionState.Finished;
        // Finishing FlyToAppliance and MiniGame makes the next flight go home, and that flight
        // must reuse the saved set, not roll a new one.
        scene = PlayFlight(cycle);
        EngineHost.RunFrame();
        Assert.Equal(set, PlayerPrefs.GetString("Game.WindowCustomizatuionSet"));
        Assert.Equal(set, ShownSet(Obstacle<ObstacleFlyBack>(scene, 0)));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CloudOfAChunkAwayFromTheOriginDriftsToItsEndPointBeforeWrapping()
    {
        var scene = LoadFlight(cycle => cycle.GameCycle[GameActionId.ConstructHeli].State = ActionState.Finished);
        EngineHost.RunSeconds(8);
        // The cloud is chosen from a chunk placed to the right of the origin, so its drift is
        // measured away from x = 0.
        var cloud = scene.Controller.GetComponentsInChildren<TrainCloud>().First(c => c.transform.parent.position.x > 0);
        var lastX = cloud.transform.position.x;
        Assert.True(EngineHost.RunUntil(() =>
        {
            // The drift lowers x, so any rise in x marks the wrap; lastX keeps the position just
            // before it.
            var wrapped = cloud.transform.position.x > lastX;
            lastX = wrapped ? lastX : cloud.transform.position.x;
            return wrapped;
        }, 600));

        // The last position before wrapping lies within 0.15 past the end point, and the position
        // after wrapping equals the start point to two decimals.
        Assert.InRange(lastX, GameBoot.GetField<Transform>(cloud, "_endPoint").position.x, GameBoot.GetField<Transform>(cloud, "_endPoint").position.x + 0.15f);
        Assert.Equal(GameBoot.GetField<Transform>(cloud, "_startPoint").position.x, cloud.transform.position.x, 2);
    }

    /// <summary>
    /// Boots to the main menu, sets the cycle and plays its next action (CityFly), loading it again
    /// (as the cycle does for an unfinished flight) until the random layout fits.
    /// </summary>
    private static CityFlyScene LoadFlight(Action<CycleController> setCycle, Func<CityFlyScene, bool> fits = null, Action beforeLoad = null)
    {
        GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        var cycle = GameBoot.Container.Resolve<CycleController>();
        setCycle(cycle);
        // Allows 60 random layouts at most before giving up with an exception.
        for (var i = 0; i < 60; i++)
        {
            beforeLoad?.Invoke();
            var scene = PlayFlight(cycle);
            if (fits == null || fits(scene))
            {
                return scene;
            }
        }

        throw new InvalidOperationException("the flight never had the wanted layout");
    }

    /// <summary>Plays the cycle's next action (a flight) and waits for its scene.</summary>
    private static CityFlyScene PlayFlight(CycleController cycle)
    {
        // Clearing Current keeps the wait from accepting the previous flight's scene.
        CityFlyScene.Current = null;
        cycle.PlayNextAction();
        Assert.True(EngineHost.RunUntil(() => CityFlyScene.Current != null && SceneManager.GetActiveScene().name == LevelId.CityFly.ToString(), 600));
        // Errors logged while loading are discarded, so later exception checks cover only the play
        // itself.
        EngineHost.Exceptions.Clear();
        return CityFlyScene.Current;
    }

    /// <summary>The landing's window as shown: the palette index of its tint, then the index of its one shown object.</summary>
    private static string ShownSet(ActionObstacle landing)
    {
        var color = landing.GetComponentInChildren<WindCustomGroupColor>();
        var tint = color.GetComponentInChildren<SVGImporter.SVGRenderer>().color;
        var objects = GameBoot.GetField<List<GameObject>>(landing.GetComponentInChildren<WindCustomGroupGameObject>(), "_objectVariants");
        // IndexOf gives -1 for a value it cannot find, which would break the two-character format;
        // for example, tint 1 and object 0 give "10".
        return $"{GameBoot.GetField<List<Color>>(color, "_palletes").IndexOf(tint)}{objects.IndexOf(objects.Single(o => o.activeSelf))}";
    }

    private static T Obstacle<T>(CityFlyScene scene, int node) where T : Component
    {
        // Takes the node's first child, and GetComponent yields null if that child is not of type
        // T.
        return scene.Nodes[node].GetChild(0).GetComponent<T>();
    }

    /// <summary>Puts a finger on the screen at the given world height and holds it.</summary>
    private static void Hold(CityFlyScene scene, float worldY)
    {
        var camera = scene.Camera.transform.position;
        // The finger goes at the camera's x, so only the height steers the heli.
        var finger = scene.Camera.WorldToScreenPoint(new Vector3(camera.x, worldY, 0));
        Input.SetMousePosition(finger);
        Input.SetTouches(new Touch(0, finger, TouchPhase.Stationary));
        // Both the input state and the tk2d screen item are driven, covering code that reads
        // either one.
        scene.Input.GetComponent<tk2dUIItem>().SimulateDown();
    }

    private static void Release(CityFlyScene scene)
    {
        // Clearing the touch list and raising release together end the hold.
        Input.SetTouches();
        scene.Input.GetComponent<tk2dUIItem>().SimulateRelease();
    }

    /// <summary>How far the heli moves in one frame.</summary>
    private static float Step(Transform heli)
    {
        var x = heli.position.x;
        EngineHost.RunFrame();
        return heli.position.x - x;
    }

    /// <summary>
    /// Flies on (holding the screen) to the obstacle: the heli stops and the weapon bar appears;
    /// picks the given weapon (the bar's first by default) and, once the friend has raised it, taps
    /// the screen on a live target whenever no shot is in the air (or, for a jet, holds the finger on
    /// one), until the obstacle ends. Returns the shots fired (the targets aimed at).
    /// </summary>
    private static int ClearActionObstacle(CityFlyScene scene, ActionObstacle obstacle, ObstacleToolId? toolId = null)
    {
        var toolBar = GameBoot.GetField<Transform>(obstacle, "ToolBar");
        var screen = scene.Input.GetComponent<tk2dUIItem>();
        Hold(scene, 0);
        // The bar counts as shown only once it is active and fully scaled up.
        Assert.True(EngineHost.RunUntil(() => toolBar.gameObject.activeInHierarchy && toolBar.localScale.x >= 1, 900));
        var stoppedAt = scene.Heli.transform.position;
        // Ten more frames at the same spot prove the heli is stopped at the obstacle's player
        // position.
        EngineHost.RunFrames(10);
        Assert.Equal(stoppedAt, scene.Heli.transform.position);
        Assert.Equal(GameBoot.GetField<Transform>(obstacle, "PlayerPosition").position.x, stoppedAt.x, 2);
        Release(scene);

        // With no tool given, the condition compares each weapon's tool to itself, so the bar's
        // first weapon is picked.
        var weapon = obstacle.GetComponentsInChildren<BaseObstacleWeapon>().First(w => w.ToolId == (toolId ?? w.ToolId));
        Assert.True(GameBoot.Tap(weapon));
        Assert.False(toolBar.gameObject.activeSelf);
        Assert.Equal(scene.Heli.CurrentFlyFriend.WeaponPosition, weapon.transform.parent);
        EngineHost.RunSeconds(1);

        var shots = 0;
        var wait = 0;
        Assert.True(EngineHost.RunUntil(() =>
        {
            var target = obstacle.GetComponentsInChildren<BoxCollider>()
                .FirstOrDefault(c => c.enabled && (c.GetComponent<BarrierTarget>() || c.GetComponent<Crow>() || c.GetComponent<WireBreak>()));
            // While any bullet exists, the countdown is held at 5; after the last one vanishes it
            // runs 4, 3, 2, 1, 0, -1, so the next shot fires on the sixth bullet-free frame.
            wait = UnityEngine.Object.FindObjectsOfType<WpnBullet>().Length > 0 ? 5 : wait - 1;
            if (wait < 0 && target != null)
            {
                shots++;
                wait = 5;
                var touch = (Vector2)scene.Camera.WorldToScreenPoint(target.transform.position);
                Input.SetTouches(new Touch(0, touch, TouchPhase.Began));
                screen.SimulateDown(touch);
                // A constant-shooting weapon keeps the finger down to keep firing; other weapons
                // fire once per tap and are released at once.
                if (!weapon.IsConstantShooting)
                {
                    Release(scene);
                }
            }

            // The loop ends when the obstacle freezes the weapon, which happens once it is
            // cleared; it gets up to 1200 frames.
            return GameBoot.GetField<bool>(obstacle, "_isFreezeWeapon");
        }, 1200));
        Release(scene);
        return shots;
    }
}
