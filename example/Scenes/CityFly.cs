/*
 * Builds the CityFly scene's objects in code rather than from scene assets. RegisterCityFly makes
 * one CityFlyPrefabs set each time registration runs, and installs a builder under LevelId.CityFly
 * that constructs a CityFlyScene from that shared set whenever the scene is built. CityFlyPrefabs
 * makes the landing, action and simple obstacle prefabs, the city chunks and the branch through
 * EngineHost.CreatePrefab, filling their serialized fields by reflection. CityFlyScene lays out
 * the camera, input, heli, nodes and spawner row, then hands the prefab lists to
 * FlyGameController. Every field name passed as a string must match a field on the component or
 * its base classes, or GameBoot.SetField throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SVGImporter;
using UnityEngine;

public static partial class GameScenes
{
    static partial void RegisterCityFly()
    {
        // Made once per registration, not once per build: the builder lambda captures this
        // instance, so every CityFly build in the same boot reuses the same prefab objects.
        var prefabs = new CityFlyPrefabs();
        // Current is overwritten on every build, so it always refers to the CityFly scene built
        // last.
        GameBoot.SceneBuilders[LevelId.CityFly.ToString()] = root => CityFlyScene.Current = new CityFlyScene(root, prefabs);
    }
}

/// <summary>
/// The engine prefabs of the flight: take-off, house and trip-home landings, the action obstacles
/// with their weapon bars (each weapon is its own button), the simple obstacles, city chunks and
/// the branch, and the helicopter parts the flying heli loads (unless another part registered them).
/// </summary>
public class CityFlyPrefabs
{
    /// <summary>
    /// Order matters here: HouseWindow is given index 1 (the house landing) and index 2 (the trip
    /// home), so inserting a landing earlier in the constructor shifts those.
    /// </summary>
    public readonly List<ActionObstacle> Landings = new List<ActionObstacle>();
    public readonly List<ActionObstacle> Actions = new List<ActionObstacle>();
    public readonly List<SimpleObstacle> Simple = new List<SimpleObstacle>();
    public readonly List<GameObject> Chunks = new List<GameObject>();
    /// <summary>
    /// A field initializer, so it runs before the constructor body; the Tree's fill lambda reads
    /// Branch and would get null if this were moved below that line.
    /// </summary>
    public readonly Transform Branch = EngineHost.CreatePrefab("Branch").transform;

    public CityFlyPrefabs()
    {
        // The base landing's trigger sits at x 0 and is 6 by 6; its in-path runs from the origin
        // out to (12, 3).
        Landings.Add(Landing<ObstacleStartLevel>("LandingBase", ObstacleId.LandingBase, 0, new[] { (0f, 0f), (6f, 3f), (12f, 3f) }));
        // The house trigger sits at x -8 and is 1 wide by 40 high, a tall thin wall the heli
        // cannot pass without crossing, as computed in Landing.
        Landings.Add(Landing<ObstacleStartLevel>("LandingHouse", ObstacleId.LandingHouse, -8, new[] { (-4f, 2f), (0f, 0.5f) }));
        // ObstacleFlyBack is not an ObstacleStartLevel, so Landing sets no _outPath on it.
        Landings.Add(Landing<ObstacleFlyBack>("LandBackPath", ObstacleId.LandBackPath, 0, new[] { (-20f, 3f), (-8f, 3f), (0f, 0f) }));
        // The house's window on the house landing and where the trip home leaves the house.
        HouseWindow(Landings[1], 0);
        // x -20 is the first point of LandBackPath's path, so the window sits where the trip home
        // starts.
        HouseWindow(Landings[2], -20);
        Actions.Add(Barrier());
        Actions.Add(Crows());
        Actions.Add(Wires());
        Simple.Add(SimplePrefab<TreeObstacle>("Tree", ObstacleId.SimpleTree, 2, 4, o => Set(o, "_branch", Branch)));
        // A 20 by 20 box with its trigger at x -12, two units ahead of the box's left edge at x
        // -10.
        Simple.Add(SimplePrefab<StormObstacle>("Storm", ObstacleId.SimpleStorm, 20, 20, o => Set(o, "_particles", Many<ParticleSystem>(o, "Rain", 1))));
        Simple.Add(SimplePrefab<BalonObstacle>("Balloon", ObstacleId.SimpleBalloon, 1.5f, 1.5f, o =>
            Set(o, "_balloon", Balloon(o.transform))));
        Simple.Add(SimplePrefab<DandelionObstacle>("Dandelion", ObstacleId.SimpleDandelion, 1.5f, 3, o =>
        {
            Set(o, "_parts", Many<Transform>(o, "Seed", 2));
            Set(o, "_path", Points(o.transform, (0f, 0f), (-2f, 1f)));
        }));
        // Lightning and PaperPlane need no extra fields, so their fill does nothing.
        Simple.Add(SimplePrefab<LightingObstacle>("Lightning", ObstacleId.SimpleLightning, 6, 20, o => { }));
        Simple.Add(SimplePrefab<PaperPlaneObstacle>("PaperPlane", ObstacleId.SimplePaperPlane, 2, 1, o => { }));
        Simple.Add(SimplePrefab<SoapBubbleObstacle>("SoapBubble", ObstacleId.SimpleSoapBubble, 1.5f, 1.5f, o =>
        {
            Set(o, "_sprites", Many<SVGRenderer>(o, "Bubble", 3));
            Set(o, "_lightPath", Points(o.transform, (0f, 0.3f), (0.3f, 0f)));
            Set(o, "_bubbleIdlePath", Points(o.transform, (0f, 0f), (0f, 1f)));
            Set(o, "_idlePathCurves", new AnimationCurve());
        }));
        // Four chunks, named CityChunk0 to CityChunk3.
        for (var i = 0; i < 4; i++)
        {
            Chunks.Add(Chunk(i));
        }
    }

    public static void Set(object target, string field, object value) => GameBoot.SetField(target, field, value);

    /// <summary>A child at a local position (x, y).</summary>
    public static Transform Point(Transform parent, string name, float x, float y)
    {
        // worldPositionStays false keeps the new child's local transform, so the localPosition set
        // next is measured from the parent.
        var point = new GameObject(name).transform;
        point.SetParent(parent, false);
        point.localPosition = new Vector3(x, y, 0);
        return point;
    }

    public static T Add<T>(Transform parent, string name, float x = 0, float y = 0) where T : Component
    {
        return Point(parent, name, x, y).gameObject.AddComponent<T>();
    }

    /// <summary>A box collider on the object, sized in x and y, deep in z so 2D overlaps always meet.</summary>
    public static BoxCollider Box(Component owner, float width, float height, bool trigger)
    {
        // Reuses a collider that GetComponent finds, so calling Box twice on one object resizes it
        // instead of adding a second.
        var box = owner.GetComponent<BoxCollider>() ?? owner.gameObject.AddComponent<BoxCollider>();
        box.size = new Vector3(width, height, 10);
        box.isTrigger = trigger;
        return box;
    }

    private static List<Transform> Points(Transform parent, params (float x, float y)[] points)
    {
        // Children are named by index in the order given: (0, 0) and (-2, 1) become Point0 and
        // Point1.
        return points.Select((p, i) => Point(parent, "Point" + i, p.x, p.y)).ToList();
    }

    private static List<T> Many<T>(Component owner, string name, int count) where T : Component
    {
        // All count children sit at the owner's origin, named name plus index:
        // Many<SVGRenderer>(o, "Bubble", 3) gives Bubble0, Bubble1, Bubble2.
        return Enumerable.Range(0, count).Select(i => Add<T>(owner.transform, name + i)).ToList();
    }

    private static T Prefab<T>(string name, ObstacleId id) where T : ActionObstacle
    {
        var obstacle = EngineHost.CreatePrefab(name).AddComponent<T>();
        // Weapons starts empty here; Action replaces it with the real weapon list, while landings
        // keep the empty one.
        Set(obstacle, "ObstacleId", id);
        Set(obstacle, "Weapons", new List<BaseObstacleWeapon>());
        return obstacle;
    }

    /// <summary>The obstacle's trigger that starts it when the heli flies in.</summary>
    private static void Trigger(IObstacle obstacle, float x, float width, float height)
    {
        // The trigger is a child at local (x, 0), so its position is relative to the obstacle.
        var trigger = Add<TriggerActiveObstacle>(obstacle.transform, "Trigger", x);
        Set(trigger, "_obstacle", obstacle);
        Box(trigger, width, height, true);
    }

    private static ActionObstacle Landing<T>(string name, ObstacleId id, float triggerX, (float x, float y)[] path) where T : ActionObstacle
    {
        var landing = Prefab<T>(name, id);
        var points = Points(landing.transform, path);
        Set(landing, "_inPath", points);
        if (landing is ObstacleStartLevel)
        {
            // Only LandingBase reuses its in-path as its out-path (the same list object); the
            // house gets an empty out-path.
            Set(landing, "_outPath", id == ObstacleId.LandingBase ? points : new List<Transform>());
        }

        // Worked: LandingHouse gives width 1 and height 40; LandingBase and LandBackPath give 6 by
        // 6.
        Trigger(landing, triggerX, id == ObstacleId.LandingHouse ? 1 : 6, id == ObstacleId.LandingHouse ? 40 : 6);
        // These fields are cleared after Fill, so whatever Fill assigns to ToolBar or
        // _fixiBaseGate is overwritten with null.
        Prefabs.Fill(landing, 2);
        // Landings have no weapon bar; the house has no gate (the heli's ladder comes down there).
        Set(landing, "ToolBar", null);
        if (id == ObstacleId.LandingHouse)
        {
            Set(landing, "_fixiBaseGate", null);
        }

        return landing;
    }

    /// <summary>
    /// The house's window with its slots: a tint of its SVG and sprite from a palette, and one of its
    /// objects shown.
    /// </summary>
    private static void HouseWindow(ActionObstacle landing, float x)
    {
        // The window sits two units below the landing at the given x.
        var window = Add<WindowCustomization>(landing.transform, "HouseWindow", x, -2);
        var color = Add<WindCustomGroupColor>(window.transform, "Color");
        Set(color, "_svgVariants", Many<SVGRenderer>(color, "Frame", 1));
        Set(color, "_sprVariants", Many<SpriteRenderer>(color, "Sill", 1));
        // Three palette colors for the frame SVG and the sill sprite.
        Set(color, "_palletes", new List<Color> { Color.red, Color.green, Color.blue });
        var objects = Add<WindCustomGroupGameObject>(window.transform, "Objects");
        // WindCustomGroupGameObject takes GameObjects, so the three Variant transforms are mapped
        // to their objects.
        Set(objects, "_objectVariants", Many<Transform>(objects, "Variant", 3).Select(t => t.gameObject).ToList());
        Set(window, "_actionObstacle", landing);
        Set(window, "_customGroups", new List<WindCustomGroup> { color, objects });
    }

    /// <summary>An action obstacle: the heli stops at PlayerPosition, the bar holds the weapons the obstacle acts on.</summary>
    private static T Action<T>(string name, ObstacleId id, params Func<Transform, float, BaseObstacleWeapon>[] weapons) where T : ActionObstacle
    {
        var obstacle = Prefab<T>(name, id);
        var root = obstacle.transform;
        // The weapon root and the heli's stop point coincide at x -8; the camera target sits five
        // units further in, at x -3.
        Set(obstacle, "WeaponRoot", Point(root, "WeaponRoot", -8, 0));
        Set(obstacle, "PlayerPosition", Point(root, "PlayerPosition", -8, 0));
        Set(obstacle, "CamPosition", Point(root, "CamPosition", -3, 0));
        var toolBar = Point(root, "ToolBar", -8, -3);
        Set(obstacle, "ToolBar", toolBar);
        // One voice-line id, passed as given.
        Set(obstacle, "VoiceiverStart", new List<string> { "v_simka_2" });
        // Weapons are centered on the bar two units apart: with three weapons, i = 0, 1, 2 gives x
        // = -2, 0, 2; with one, x = 0.
        Set(obstacle, "Weapons", weapons.Select((weapon, i) => weapon(toolBar, 2 * i - weapons.Length + 1)).ToList());
        // The trigger at x -12 lies four units ahead of PlayerPosition, so the obstacle starts
        // before the heli reaches its stop.
        Trigger(obstacle, -12, 1, 40);
        return obstacle;
    }

    private static T Weapon<T>(Transform toolBar, string name, ObstacleToolId id, float x) where T : BaseObstacleWeapon
    {
        var weapon = Add<T>(toolBar, name, x);
        // ToolId is assigned directly; the other weapon fields go through reflection.
        weapon.ToolId = id;
        // The barrel point is half a unit ahead of the weapon; JetGun reads it back to place its
        // jet.
        Set(weapon, "BarrelPosition", Point(weapon.transform, "Barrel", 0.5f, 0));
        return weapon;
    }

    /// <summary>A gun that fires bullets (tagged "bullet", which the targets take).</summary>
    private static T Gun<T>(Transform toolBar, string name, ObstacleToolId id, float x, string bulletField) where T : BaseObstacleWeapon
    {
        var weapon = Weapon<T>(toolBar, name, id, x);
        // The bullet template sits in the gun's magazine, below and behind the barrel.
        var bullet = Add<WpnBullet>(weapon.transform, "Bullet", -0.3f, -0.5f);
        bullet.tag = "bullet";
        Box(bullet, 0.4f, 0.4f, true);
        // Gravity is off, so a fired bullet keeps the direction of its impulse.
        bullet.Rigidbody = bullet.gameObject.AddComponent<Rigidbody>();
        bullet.Rigidbody.useGravity = false;
        Set(bullet, "_lifetime", 2f);
        Set(bullet, "_sprites", Many<SpriteRenderer>(bullet, "Sprite", 1));
        Set(weapon, bulletField, bullet);
        Set(weapon, "_forceMode", ForceMode.Impulse);
        // Both ends of the power range are 20, so every shot gets the same power.
        Set(weapon, "_powerDiapasone", new Vector2(20, 20));
        Set(weapon, "_rate", 0.3f);
        return weapon;
    }

    /// <summary>
    /// A gun that shoots while the finger is held: its jet (hidden until it shoots) lies along the
    /// barrel, which the gun stretches to the target, and is tagged "flow", which crows take.
    /// </summary>
    private static T JetGun<T>(Transform toolBar, string name, ObstacleToolId id, float x, Action<T, GameObject> fill) where T : BaseObstacleWeapon
    {
        var weapon = Weapon<T>(toolBar, name, id, x);
        weapon.IsConstantShooting = true;
        // The jet hangs under the barrel point set by Weapon, a quarter unit further out; GetField
        // reads that field back.
        var jet = Point(GameBoot.GetField<Transform>(weapon, "BarrelPosition"), "Jet", 0.25f, 0);
        jet.tag = "flow";
        Box(jet, 0.5f, 0.5f, true);
        // Inactive until the gun shoots, so its trigger box overlaps nothing before then.
        jet.gameObject.SetActive(false);
        fill(weapon, jet.gameObject);
        return weapon;
    }

    private static BaseObstacleWeapon TennisGun(Transform toolBar, float x)
    {
        // The bullet template goes into a differently named field per gun: _rigidBullet here,
        // _bullet for TapeGun.
        var gun = Gun<TennisGun>(toolBar, "TennisGun", ObstacleToolId.TennisGun, x, "_rigidBullet");
        Set(gun, "_ammoBalls", Many<SpriteRenderer>(gun, "Ball", 3));
        Set(gun, "_ammoPallete", new List<Color> { Color.yellow, Color.green });
        Set(gun, "_gm", new List<GameObject>());
        return gun;
    }

    private static BaseObstacleWeapon TapeGun(Transform toolBar, float x)
    {
        var gun = Gun<TapeGun>(toolBar, "TapeGun", ObstacleToolId.TapeGun, x, "_bullet");
        Set(gun, "_tapeReel", Add<SpriteRenderer>(gun.transform, "TapeReel"));
        return gun;
    }

    /// <summary>The water gun: the jet is the water mesh, the splash goes where the water lands.</summary>
    private static BaseObstacleWeapon KercherGun(Transform toolBar, float x)
    {
        return JetGun<KercherGun>(toolBar, "KercherGun", ObstacleToolId.KercherGun, x, (gun, jet) =>
        {
            // The water jet's renderer is a MeshRenderer added to the jet object itself.
            Set(gun, "_meshWater", jet.AddComponent<MeshRenderer>());
            var splash = Point(gun.transform, "WaterSplash", 0, 0).gameObject;
            splash.SetActive(false);
            Set(gun, "_waterSplash", splash);
            Set(gun, "_splashMask", Point(gun.transform, "SplashMask", 0, 0));
        });
    }

    /// <summary>The air gun: the jet is the wind, with its sprite, particles and the spinning rotor.</summary>
    private static BaseObstacleWeapon AirBlowerGun(Transform toolBar, float x)
    {
        return JetGun<AirBlowerGun>(toolBar, "AirBlowerGun", ObstacleToolId.AirBlowerGun, x, (gun, jet) =>
        {
            // Unlike KercherGun, _meshWater here takes the jet GameObject rather than a renderer.
            Set(gun, "_meshWater", jet);
            Set(gun, "_particleSystem", jet.AddComponent<ParticleSystem>());
            Set(gun, "_sprWind", Add<SpriteRenderer>(gun.transform, "Wind"));
            Set(gun, "_rotor", Point(gun.transform, "Rotor", 0, 0));
        });
    }

    private static ActionObstacle Barrier()
    {
        var barrier = Action<BarrierActionObstacle>("Barrier", ObstacleId.ActionBarrier, TennisGun);
        // The barrier takes three hits; its single tennis gun sits at x 0 on the bar.
        barrier.HitCount = 3;
        var target = Add<BarrierTarget>(barrier.transform, "Target", 0, 0.5f);
        Box(target, 1, 1, true);
        Set(target, "_barrierObstacle", barrier);
        Set(target, "_angleRange", new Vector2(0, 45));
        // Three nodes on the barrier's vertical axis, at y 2, -1 and 0.5.
        Set(target, "_nodes", Points(barrier.transform, (0f, 2f), (0f, -1f), (0f, 0.5f)));
        Set(barrier, "_target", target);
        Prefabs.Fill(target, 1);
        Prefabs.Fill(barrier, 2);
        return barrier;
    }

    private static ActionObstacle Crows()
    {
        // Three weapons, so they sit at x -2, 0 and 2 on the bar.
        var crows = Action<CrowActionObstacle>("Crows", ObstacleId.ActionCrows, TennisGun, KercherGun, AirBlowerGun);
        var list = new List<Crow> { Add<Crow>(crows.transform, "Crow0", 0, 1.5f), Add<Crow>(crows.transform, "Crow1", 1, -1) };
        foreach (var crow in list)
        {
            Box(crow, 1, 1, true);
            Set(crow, "_clouds", Many<Transform>(crow, "Cloud", 1));
        }

        // Judas hangs under a balloon: idle until hit, then the balloon bursts and he falls.
        var judas = Add<BalonObstacleJudas>(crows.transform, "Judas", 2, 3);
        Box(judas, 1, 2, true);
        Set(judas, "_balloon", Balloon(judas.transform));
        Set(judas, "_judasIdle", Point(judas.transform, "JudasIdle", 0, -0.5f).gameObject);
        Set(judas, "_judasFly", Point(judas.transform, "JudasFly", 0, -0.5f).gameObject);
        // Judas goes into the same crow list, so the obstacle handles it with the two crows.
        list.Add(judas);

        Set(crows, "_crows", list);
        return crows;
    }

    private static ActionObstacle Wires()
    {
        var wires = Action<WiresActionObstacle>("Wires", ObstacleId.ActionWires, TapeGun);
        var parent = Point(wires.transform, "WireParent", 0, 0);
        var list = new List<SingleWire>();
        // Two wires, each with one break segment, at y 1.5 and -1.5.
        foreach (var y in new[] { 1.5f, -1.5f })
        {
            var wire = Add<SingleWire>(parent, "Wire");
            var segment = Add<WireBreak>(wire.transform, "Break", 0, y);
            Box(segment, 1, 1, true);
            Prefabs.Fill(segment, 1);
            Set(wire, "_breakSegments", new List<WireBreak> { segment });
            Set(wire, "_wiresActionObstacle", wires);
            list.Add(wire);
        }

        Set(wires, "_wireParent", parent);
        Set(wires, "_wires", list);
        // Two life points for breaking wires, and a broken-wire count of 2, which equals the
        // number of wires built above.
        Set(wires, "_breakWiresLifePoints", 2);
        Set(wires, "_brokenWiresCount", 2);
        return wires;
    }

    /// <summary>A simple obstacle with its box and, ahead of it, the trigger that starts it (Execute).</summary>
    private static T SimplePrefab<T>(string name, ObstacleId id, float width, float height, Action<T> fill) where T : SimpleObstacle
    {
        // The obstacle's own box is a trigger of the given size; fill runs after the trigger
        // exists and before Prefabs.Fill.
        var obstacle = EngineHost.CreatePrefab(name).AddComponent<T>();
        Box(obstacle, width, height, true);
        Set(obstacle, "ObstacleId", id);
        Trigger(obstacle, -12, 1, 40);
        fill(obstacle);
        Prefabs.Fill(obstacle, 2);
        return obstacle;
    }

    private static BalloonSample Balloon(Transform parent)
    {
        // One sprite and one color (red), so every balloon built here looks alike.
        var balloon = Add<BalloonSample>(parent, "Balloon");
        Set(balloon, "_balloonSprites", Many<SVGRenderer>(balloon, "Sprite", 1));
        Set(balloon, "_balloonColors", new List<Color> { Color.red });
        Prefabs.Fill(balloon, 1);
        return balloon;
    }

    /// <summary>A city chunk with a cloud drifting from its right edge to its left one.</summary>
    private static GameObject Chunk(int index)
    {
        var chunk = EngineHost.CreatePrefab("CityChunk" + index);
        // The cloud starts at (5, 8), partway between its start point at x 12 and its end at x
        // -12, and moves at speed 0.1.
        var cloud = Add<TrainCloud>(chunk.transform, "Cloud", 5, 8);
        Set(cloud, "_startPoint", Point(chunk.transform, "CloudStart", 12, 8));
        Set(cloud, "_endPoint", Point(chunk.transform, "CloudEnd", -12, 8));
        Set(cloud, "_speed", 0.1f);
        return chunk;
    }
}

/// <summary>
/// The CityFly scene (both flights): FlyGameController with its obstacle nodes 40 units apart, the
/// flying heli (Player, a Rigidbody without gravity: it is moved by HeliFlying) with one flying
/// friend per FixiFriendId, the main camera, the full-screen FlyInputController, the GUI and a
/// row of simple obstacles high above the flight line.
/// </summary>
public class CityFlyScene
{
    /// <summary>
    /// Node spacing in world units; nodes and the spawner row are placed by multiples of it.
    /// </summary>
    public const float NodeStep = 40;

    public static CityFlyScene Current { get; set; }

    public readonly FlyGameController Controller;
    public readonly HeliFlying Heli;
    public readonly FlyInputController Input;
    public readonly Camera Camera;
    public readonly GameObject Gui;
    public readonly List<Transform> Nodes;

    public CityFlyScene(Transform root, CityFlyPrefabs prefabs)
    {
        // The local x of 5 is replaced at once by the world position set two lines down.
        Camera = CityFlyPrefabs.Add<Camera>(root, "MainCamera", 5);
        Camera.tag = "MainCamera";
        Camera.transform.position = new Vector3(5, 0, -200);
        Camera.gameObject.AddComponent<tk2dCamera>();
        Camera.gameObject.AddComponent<CameraOverrideChanger>();
        GameBoot.Add<BGMusicController>("BGMusicController", root);
        Input = CityFlyPrefabs.Add<FlyInputController>(Camera.transform, "FlyInput");
        // As a child of the camera at local z 300, the input sits at world z 100 and follows the
        // camera.
        Input.transform.localPosition = new Vector3(0, 0, 300);
        // Non-trigger, 20 by 12, as the full-screen input surface in front of the camera.
        CityFlyPrefabs.Box(Input, 20, 12, false);
        Gui = new GameObject("GUI");
        Gui.transform.SetParent(root, false);

        // The heli is built before the controller so its reference can be passed to the camera,
        // input and controller fields.
        Heli = Helicopter(root);
        CityFlyPrefabs.Set(Heli, "_camera", Camera);
        CityFlyPrefabs.Set(Input, "_playerHeli", Heli);

        Controller = CityFlyPrefabs.Add<FlyGameController>(root, "FlyGameController");
        var nodes = CityFlyPrefabs.Point(root, "Nodes", 0, 0);
        // Seven nodes at x 0, 40, 80 up to 240.
        Nodes = Enumerable.Range(0, 7).Select(i => CityFlyPrefabs.Point(nodes, "Node" + i, i * NodeStep, 0)).ToList();
        // The spawner row sits at (40, 10), one node step along and high above the flight line; it
        // uses a 2D collider, unlike the 3D boxes elsewhere.
        var row = CityFlyPrefabs.Add<TriggerObstacleSpawner>(root, "ObstacleRow", NodeStep, 10);
        row.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(30, 4);
        CityFlyPrefabs.Set(row, "_obstacleCount", 3);
        CityFlyPrefabs.Set(row, "_flyController", Controller);

        CityFlyPrefabs.Set(Controller, "_nodeObstacles", Nodes);
        CityFlyPrefabs.Set(Controller, "_flylandingObstacles", prefabs.Landings);
        CityFlyPrefabs.Set(Controller, "_flyActionObstacles", prefabs.Actions);
        CityFlyPrefabs.Set(Controller, "_gameplayObstacles", prefabs.Simple);
        // Only four of the seven simple obstacles qualify here: Tree, Storm and Lightning stay out
        // of this list but remain in _gameplayObstacles.
        CityFlyPrefabs.Set(Controller, "_simpleObstacles", prefabs.Simple.Where(s => s is BalonObstacle || s is DandelionObstacle
            || s is PaperPlaneObstacle || s is SoapBubbleObstacle).ToList());
        CityFlyPrefabs.Set(Controller, "_cityChunksPrefabs", prefabs.Chunks);
        CityFlyPrefabs.Set(Controller, "_flyInputController", Input);
        CityFlyPrefabs.Set(Controller, "_mainCamera", Camera);
        CityFlyPrefabs.Set(Controller, "_heliFlying", Heli);
        CityFlyPrefabs.Set(Controller, "_obstacleSpawners", new List<TriggerObstacleSpawner> { row });
        CityFlyPrefabs.Set(Controller, "_branch", prefabs.Branch);
        CityFlyPrefabs.Set(Controller, "_gui", Gui);
    }

    private static HeliFlying Helicopter(Transform root)
    {
        var heli = CityFlyPrefabs.Add<HeliFlying>(root, "HeliFlying");
        heli.tag = "Player";
        // Without gravity the body does not fall on its own; movement comes from HeliFlying.
        heli.gameObject.AddComponent<Rigidbody>().useGravity = false;
        CityFlyPrefabs.Box(heli, 2, 1.5f, false);
        var playerHeli = CityFlyPrefabs.Add<PlayerHeli>(heli.transform, "PlayerHeli");
        // Two branch points, at diagonal corners half a unit off the heli's center.
        CityFlyPrefabs.Set(playerHeli, "_branchPoints", new List<Transform>
        {
            CityFlyPrefabs.Point(playerHeli.transform, "BranchPoint0", -0.5f, 0.5f),
            CityFlyPrefabs.Point(playerHeli.transform, "BranchPoint1", 0.5f, -0.5f),
        });
        var dirt = CityFlyPrefabs.Add<HeliDirt>(playerHeli.transform, "HeliDirt");
        // A new helicopter is clean: its dirt shows only once the storm (or the trip home) shows it.
        var dirtSprite = CityFlyPrefabs.Add<SVGRenderer>(dirt.transform, "Dirt");
        dirtSprite.color = new Color(1, 1, 1, 0);
        CityFlyPrefabs.Set(dirt, "_svgSprites", new List<SVGRenderer> { dirtSprite });
        CityFlyPrefabs.Set(playerHeli, "_heliDirt", dirt);
        Prefabs.Fill(playerHeli, 1);

        // The stairs are a child of the scene root, not of the heli, so they do not follow the
        // heli's transform on their own.
        var stairs = CityFlyPrefabs.Point(root, "Stairs", 0, 0);
        CityFlyPrefabs.Set(heli, "_stairs", stairs);
        CityFlyPrefabs.Set(heli, "_stairsChild", CityFlyPrefabs.Point(stairs, "Ladder", 0, -1));
        CityFlyPrefabs.Set(heli, "_playerHeli", playerHeli);
        var friends = new List<FlyFriend>();
        // One friend per enum value, named FlyFriend plus the value's name.
        foreach (FixiFriendId id in Enum.GetValues(typeof(FixiFriendId)))
        {
            var friend = CityFlyPrefabs.Add<FlyFriend>(heli.transform, "FlyFriend" + id);
            var hand = CityFlyPrefabs.Point(friend.transform, "Hand", 0, 0);
            // The arm's IK turns the hand toward the IK target, which rests ahead of the friend.
            var handIk = CityFlyPrefabs.Point(friend.transform, "HandIk", 3, 0);
            // The IK component is on the hand and its target is the point three units ahead.
            hand.gameObject.AddComponent<Anima2D.IkCCD2D>().target = handIk;
            CityFlyPrefabs.Set(friend, "_handIk", handIk);
            CityFlyPrefabs.Set(friend, "_fiendId", id);
            CityFlyPrefabs.Set(friend, "_hand", hand);
            CityFlyPrefabs.Set(friend, "_weaponPosition", CityFlyPrefabs.Point(hand, "WeaponPosition", 0, 0));
            CityFlyPrefabs.Set(friend, "_animator", friend.gameObject.AddComponent<Animator>());
            friends.Add(friend);
        }

        // The list holds the friends in enum order.
        CityFlyPrefabs.Set(heli, "_fiends", friends);
        return heli;
    }
}
