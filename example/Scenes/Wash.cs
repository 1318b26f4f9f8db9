/*
 * Builds the helicopter wash room each time its level loads. RegisterWash stores a builder in
 * GameBoot.SceneBuilders, and each call of that builder makes a WashScene and keeps it in Wash.
 * The WashScene constructor creates the camera, the helicopter (BuildHeli), the wash data (one
 * branch prefab, five tool prefabs and three layer prefabs), the friends, the trash box, the tool
 * bar and the mini-game controller. It then passes them all to a HeliWashController through
 * serialized fields set by name. The per-tool builders share the generic helpers Tool and Layer,
 * which set up what every tool and layer needs.
 */
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;

/// <summary>
/// The helicopter wash room (HeliWashRoom) as the scene holds it: the camera, the helicopter with
/// its part nodes, branch points and dirt, the wash controller with its data (branch, layer and
/// tool prefabs), the tool bar, the trash box, the two friends and the mini-game controller that
/// ends the CleaningHeli action. Also the helicopter part prefabs PlayerHeli loads from Resources.
/// </summary>
public static partial class GameScenes
{
    /// <summary>The objects of the wash room that loaded last.</summary>
    public static WashScene Wash { get; private set; }

    /// <summary>
    /// The key is the level enum's name as a string. Because the builder is assigned through the
    /// indexer, registering twice replaces the earlier builder instead of adding a second one.
    /// </summary>
    static partial void RegisterWash()
    {
        GameBoot.SceneBuilders[LevelId.HeliWashRoom.ToString()] = root => Wash = new WashScene(root);
    }
}

/// <summary>The wash room's objects that tests reach for.</summary>
public class WashScene
{
    public readonly Camera Camera;
    public readonly HeliWashController Controller;
    public readonly PlayerHeli Heli;
    public readonly HeliDirt Dirt;
    public readonly ToolBar ToolBar;
    public readonly TrashBox TrashBox;
    public readonly MiniGameController MiniGame;
    /// <summary>
    /// Filled with four particle systems in the constructor and handed to the controller's
    /// _cleanEffect field.
    /// </summary>
    public readonly List<ParticleSystem> CleanEffect = new List<ParticleSystem>();

    /// <summary>
    /// References are made before they are wired. The controller component is added only after
    /// every object it points to exists, and the tool bar and trash box get the controller back as
    /// the last steps.
    /// </summary>
    public WashScene(Transform root)
    {
        Camera = GameBoot.Add<Camera>("Main Camera", root);
        // The "MainCamera" tag is what lets Unity's Camera.main return this camera.
        Camera.tag = "MainCamera";
        // At z = -10 the camera sits in front of the helicopter at z = 0 and looks along +z,
        // Unity's default forward.
        Camera.transform.localPosition = new Vector3(0, 0, -10);
        GameBoot.Add<BGMusicController>("BGMusicController", root);

        Heli = BuildHeli(root);
        // Read from the helicopter after BuildHeli has set its _heliDirt field.
        Dirt = Heli.HeliDirt;

        var data = GameBoot.Add<HeliWashData>("HeliWashData", root);
        // The only dirt prefab in the data is the branch, which only the pliers remove.
        GameBoot.SetField(data, "_dirts", new List<BaseBreakable> { Branch() });
        // Five tool prefabs in order: pliers, soap, sponge, washer, blower. The tool bar gets its
        // own separate, empty _allTools list further down.
        GameBoot.SetField(data, "_allTools", new List<BaseFixingTool>
        {
            Pliers(), Soap(), WashSponge(), Kercher(), AirBlower()
        });
        // Each layer is tied to the tool that clears it: suds to Soap, foam to WashSponge, water
        // to AirBlower. Only the foam's box is a trigger.
        GameBoot.SetField(data, "_soapSuds", Layer<SoapSudsHeliCooper>("SoapSuds", ToolId.Soap, false));
        var foam = Layer<FoamHeliCooper>("Foam", ToolId.WashSponge, true);
        // Each foam part gets one particle system named after its field without the underscore, so
        // "_cabine" becomes a child called "cabine".
        foreach (var system in new[] { "_cabine", "_nose", "_roof", "_tail" })
        {
            GameBoot.SetField(foam, system, GameBoot.Add<ParticleSystem>(system.TrimStart('_'), foam.transform));
        }

        GameBoot.SetField(data, "_foam", foam);
        GameBoot.SetField(data, "_water", Layer<WaterHelicooper>("Water", ToolId.AirBlower, false));

        var friends = Friends(root);
        // The controller's object is created here, but its HeliWashController component is added
        // only after all its references exist.
        var controllerObject = new GameObject("HeliWashController");
        controllerObject.transform.SetParent(root, false);
        var uiLocker = new GameObject("UiLocker");
        uiLocker.transform.SetParent(root, false);
        var bucket = new GameObject("BrokenComponentsBucket");
        bucket.transform.SetParent(root, false);
        var background = new GameObject("Background");
        background.transform.SetParent(root, false);

        TrashBox = GameBoot.Add<TrashBox>("TrashBox", root);
        // The tag has to be defined in the project's tag list, otherwise Unity throws when it is
        // set.
        TrashBox.tag = "trashbox";
        TrashBox.transform.localPosition = new Vector3(6, 0, -4);
        // A 2 by 2 by 1 box collider at (6, 0, -4), placed in front of the helicopter's plane
        // toward the camera.
        TrashBox.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);

        var tutorial = GameBoot.Add<TutorialController>("TutorialController", root);
        // Set directly because the field is public. It stays empty, so the tutorial gets no
        // objects here.
        tutorial._tutorialGameObjects = new List<GameObject>();

        ToolBar = GameBoot.Add<ToolBar>("ToolBar", root);
        ToolBar.transform.localPosition = new Vector3(-7, 3, -5);
        // The slot prefab is a new prefab object with an ItemSlot added to it.
        GameBoot.SetField(ToolBar, "_slotPrefab", EngineHost.CreatePrefab("ItemSlot").AddComponent<ItemSlot>());
        GameBoot.SetField(ToolBar, "_allTools", new List<BaseFixingTool>());
        GameBoot.SetField(ToolBar, "_camera", Camera);
        GameBoot.SetField(ToolBar, "_tutorialController", tutorial);

        MiniGame = GameBoot.Add<MiniGameController>("MiniGameController", root);
        GameBoot.SetField(MiniGame, "_miniGame", MiniGameId.HeliWashRoom);
        GameBoot.SetField(MiniGame, "_gameActionId", GameActionId.CleaningHeli);

        // Four effects named CleanEffect0 to CleanEffect3, all parented to the root.
        for (var i = 0; i < 4; i++)
        {
            CleanEffect.Add(GameBoot.Add<ParticleSystem>("CleanEffect" + i, root));
        }

        // Most references are private serialized fields and are set by name.
        // BrokenComponentsBucket is assigned directly below.
        Controller = controllerObject.AddComponent<HeliWashController>();
        GameBoot.SetField(Controller, "Camera", Camera);
        GameBoot.SetField(Controller, "UiLocker", uiLocker);
        GameBoot.SetField(Controller, "ToolBar", ToolBar);
        GameBoot.SetField(Controller, "TrashBox", TrashBox);
        GameBoot.SetField(Controller, "_radioComponents", new List<RadioComponent>());
        GameBoot.SetField(Controller, "_activeNodes", new List<ComponentNode>());
        GameBoot.SetField(Controller, "_bg", background.transform);
        Controller.BrokenComponentsBucket = bucket.transform;
        GameBoot.SetField(Controller, "_playerHeli", Heli);
        GameBoot.SetField(Controller, "_heliWashData", data);
        GameBoot.SetField(Controller, "_npcAnimations", friends);
        GameBoot.SetField(Controller, "_miniGameController", MiniGame);
        GameBoot.SetField(Controller, "_cleanEffect", CleanEffect);
        GameBoot.SetField(Controller, "_branches", new List<BaseBreakable>());
        // These two back references close the cycle: the tool bar and the trash box both point at
        // the controller that points at them.
        GameBoot.SetField(ToolBar, "_fixingPlateController", Controller);
        GameBoot.SetField(TrashBox, "_fixingController", Controller);
    }

    /// <summary>The helicopter body: part nodes, two branch points in front of it and its dirt.</summary>
    private static PlayerHeli BuildHeli(Transform root)
    {
        // Each of the five node fields gets its own child, named after the field without the
        // underscore (for example "_nodeTail" becomes "nodeTail").
        var heli = GameBoot.Add<PlayerHeli>("PlayerHeli", root);
        foreach (var node in new[] { "_nodeCabine", "_nodeNose", "_nodeTail", "_nodeRoof", "_nodeChassis" })
        {
            var nodeObject = new GameObject(node.TrimStart('_'));
            nodeObject.transform.SetParent(heli.transform, false);
            GameBoot.SetField(heli, node, nodeObject.transform);
        }

        GameBoot.SetField(heli, "_mainRotorWind", GameBoot.Add<SpriteRenderer>("MainRotorWind", heli.transform));
        var branchPoints = new List<Transform>();
        // Two branch points at x = -1.5 and x = 1.5, height 1 and z = -3.5. That puts them in
        // front of the body, toward the camera.
        foreach (var x in new[] { -1.5f, 1.5f })
        {
            var point = new GameObject("BranchPoint");
            point.transform.SetParent(heli.transform, false);
            point.transform.localPosition = new Vector3(x, 1, -3.5f);
            branchPoints.Add(point.transform);
        }

        GameBoot.SetField(heli, "_branchPoints", branchPoints);
        var dirt = GameBoot.Add<HeliDirt>("HeliDirt", heli.transform);
        // The dirt is drawn by a single SVGRenderer child.
        GameBoot.SetField(dirt, "_svgSprites", new List<SVGRenderer> { GameBoot.Add<SVGRenderer>("Dirt", dirt.transform) });
        GameBoot.SetField(heli, "_heliDirt", dirt);
        return heli;
    }

    /// <summary>Nolik and Simka, each with its own line and two spots to move between.</summary>
    private static FixiNpcAnimations Friends(Transform root)
    {
        // Each tuple gives the field of the character, its object name and the one voice line it
        // can speak.
        var friends = GameBoot.Add<FixiNpcAnimations>("FixiNpcAnimations", root);
        foreach (var (npc, name, voice) in new[] { ("_noLick", "Nolik", "v_nolik_15"), ("_simka", "Simka", "v_simka_4") })
        {
            var spots = new List<Transform>();
            for (var i = 0; i < 2; i++)
            {
                var spot = new GameObject(name + "Spot" + i);
                spot.transform.SetParent(friends.transform, false);
                spots.Add(spot.transform);
            }

            var npcRoot = new GameObject(name + "Root");
            // The root hangs under the first spot, so the character starts at spot 0.
            npcRoot.transform.SetParent(spots[0], false);
            var character = GameBoot.Add<Npc2D>(name, npcRoot.transform);
            character.gameObject.AddComponent<Animator>();
            // The character is saved inactive.
            character.gameObject.SetActive(false);
            GameBoot.SetField(character, "_voiceSpeechList", new List<string> { voice });
            GameBoot.SetField(friends, npc, character);
            // The root's field name is the character field plus "Root", so "_noLick" gives
            // "_noLickRoot".
            GameBoot.SetField(friends, npc + "Root", npcRoot.transform);
            // The spots field is chosen by the character field: "_noLick" takes
            // "_nolickPositions", and any other takes "_simkaPositions".
            GameBoot.SetField(friends, npc == "_noLick" ? "_nolickPositions" : "_simkaPositions", spots);
        }

        return friends;
    }

    /// <summary>A branch stuck in the frame (a prefab): only the pliers take it off.</summary>
    private static HeliTrash Branch()
    {
        // The branch starts in the Framework break state and only accepts the pliers as its fixing
        // tool.
        var branch = EngineHost.CreatePrefab("Branch").AddComponent<HeliTrash>();
        branch.FixingToolId = ToolId.Pliers;
        GameBoot.SetField(branch, "_state", BreakState.Framework);
        var sprite = new GameObject("Branch0");
        sprite.transform.SetParent(branch.transform, false);
        // The one branch sprite starts hidden.
        sprite.SetActive(false);
        GameBoot.SetField(branch, "_branches", new List<GameObject> { sprite });
        return branch;
    }

    /// <summary>A wash layer over the whole helicopter (a prefab) with its sprites.</summary>
    private static T Layer<T>(string name, ToolId tool, bool trigger) where T : BaseBreakable
    {
        // The collider is sized 8 by 4 by 4 to cover the helicopter. The trigger flag decides
        // whether a tool has to pass through the layer or hit it.
        var layer = EngineHost.CreatePrefab(name).AddComponent<T>();
        layer.FixingToolId = tool;
        var box = layer.GetComponent<BoxCollider>();
        box.size = new Vector3(8, 4, 4);
        box.isTrigger = trigger;
        // A maximum life of 1.
        GameBoot.SetField(layer, "_maxlifePoints", 1f);
        GameBoot.SetField(layer, "_sprite", new List<SVGRenderer> { GameBoot.Add<SVGRenderer>("Sprite", layer.transform) });
        return layer;
    }

    /// <summary>
    /// A tool prefab: its handle (collider) with the sprite, and the working point just below the
    /// handle, from which the tool looks at what lies under it.
    /// </summary>
    private static T Tool<T>(ToolId id) where T : BaseFixingTool
    {
        // The prefab is named after the tool's type, so Tool<SoapTool> creates a prefab called
        // "SoapTool".
        var tool = EngineHost.CreatePrefab(typeof(T).Name).AddComponent<T>();
        tool.ToolId = id;
        // The icon size is 0.8 of the held size, so a tool sitting in the bar shows slightly
        // smaller than one in the hand.
        GameBoot.SetField(tool, "IconSize", Vector3.one * 0.8f);
        GameBoot.SetField(tool, "HoldSize", Vector3.one);
        GameBoot.SetField(tool, "_svgCommonSprites", new List<SVGRenderer>());
        GameBoot.SetField(tool, "_commonSprites", new List<SpriteRenderer>());
        GameBoot.SetField(tool, "_svgSprites", new List<SVGRenderer>());
        GameBoot.SetField(tool, "Sprite", GameBoot.Add<SVGRenderer>("Sprite", tool.transform).transform);
        var point = new GameObject("InteractivPoint");
        point.transform.SetParent(tool.transform, false);
        // The working point sits 0.8 units below the handle's origin.
        point.transform.localPosition = new Vector3(0, -0.8f, 0);
        GameBoot.SetField(tool, "InteractivPoint", point.transform);
        return tool;
    }

    private static MechanicHandTool Pliers()
    {
        var pliers = Tool<MechanicHandTool>(ToolId.Pliers);
        GameBoot.SetField(pliers, "_leftFork", GameBoot.Add<SVGRenderer>("LeftFork", pliers.transform).transform);
        GameBoot.SetField(pliers, "_rightFork", GameBoot.Add<SVGRenderer>("RightFork", pliers.transform).transform);
        return pliers;
    }

    private static SoapTool Soap()
    {
        var soap = Tool<SoapTool>(ToolId.Soap);
        GameBoot.SetField(soap, "_cover", GameBoot.Add<SVGRenderer>("Cover", soap.transform));
        GameBoot.SetField(soap, "_water", GameBoot.Add<ParticleSystem>("Water", soap.transform));
        return soap;
    }

    /// <summary>The sponge rubs by its collider, so it carries a (kinematic) rigidbody for trigger messages.</summary>
    private static WashSpongeTool WashSponge()
    {
        var sponge = Tool<WashSpongeTool>(ToolId.WashSponge);
        // Unity only sends trigger messages when at least one of the two colliders has a
        // rigidbody. Making it kinematic keeps physics from moving the sponge.
        sponge.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        GameBoot.SetField(sponge, "_particle", new List<ParticleSystem> { GameBoot.Add<ParticleSystem>("Bubbles", sponge.transform) });
        var anim = new GameObject("AnimParent");
        anim.transform.SetParent(sponge.transform, false);
        GameBoot.SetField(sponge, "_addParentForAnim", anim.transform);
        return sponge;
    }

    /// <summary>The washer: its jet (hidden until it sprays) and the jet's collider, which raycasts ignore.</summary>
    private static KercherTool Kercher()
    {
        var kercher = Tool<KercherTool>(ToolId.Kercher);
        kercher.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var jet = GameBoot.Add<SpriteRenderer>("Jet", kercher.transform);
        // An alpha of 0 makes the jet invisible while its sprite stays enabled.
        jet.color = new Color(1, 1, 1, 0);
        var waterCollider = GameBoot.Add<BoxCollider>("WaterCollider", jet.transform);
        // "Ignore Raycast" is Unity's built-in layer, so raycasts pass through the jet's collider.
        waterCollider.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        waterCollider.isTrigger = true;
        // The jet's trigger starts disabled.
        waterCollider.enabled = false;
        GameBoot.SetField(kercher, "_waterCollider", waterCollider);
        var splashRoot = new GameObject("SplashRoot");
        splashRoot.transform.SetParent(kercher.transform, false);
        var splash = new GameObject("Splash");
        splash.transform.SetParent(splashRoot.transform, false);
        // The splash sits under its own root, so the two can be moved separately.
        GameBoot.SetField(kercher, "_splashRoot", splashRoot.transform);
        GameBoot.SetField(kercher, "_splash", splash.transform);
        GameBoot.SetField(kercher, "_splashParticles", new List<ParticleSystem> { GameBoot.Add<ParticleSystem>("SplashParticles", splash.transform) });
        GameBoot.SetField(kercher, "_water", new List<SpriteRenderer> { jet });
        // Only the jet is in the water list; the washer's other sprite list is left empty.
        GameBoot.SetField(kercher, "_sprites", new List<SpriteRenderer>());
        return kercher;
    }

    private static AirBlowerTool AirBlower()
    {
        var blower = Tool<AirBlowerTool>(ToolId.AirBlower);
        // The rotor is a separate child that carries the rotor wind sprite, so both move together
        // with the rotor's transform.
        var rotor = new GameObject("Rotor");
        rotor.transform.SetParent(blower.transform, false);
        GameBoot.SetField(blower, "_rotor", rotor.transform);
        GameBoot.SetField(blower, "_rotorWind", GameBoot.Add<SpriteRenderer>("RotorWind", rotor.transform));
        GameBoot.SetField(blower, "_particleWind", GameBoot.Add<ParticleSystem>("Wind", blower.transform));
        return blower;
    }
}
