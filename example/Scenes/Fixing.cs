/*
 * Builds the two repair scenes and their board assets in code. RegisterFixing maps the
 * FixingItemPreview and BaseFixingRoom level names to lambdas that construct FixingPreviewScene or
 * FixingRoomScene under a given root and store the result in the static properties. It then
 * registers board tile prefabs and popups. Each scene constructor first creates objects with
 * GameBoot.Add and then wires them by assigning named fields with GameBoot.SetField, so any object
 * must exist before it is passed into another's field. FixingAssets builds tile prefabs from the
 * Configs/PlatePresetsData JSON and registers them under MiniGameFixing/Board paths.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SVGImporter;
using UnityEngine;

/// <summary>
/// The repair: the FixingItemPreview scene (the appliance before and after the repair) and the
/// BaseFixingRoom scene (the circuit board, tool bar, trash box), with the assets their code loads:
/// board tiles, appliances, the Win/Rate/NewHeliPart popups and the helicopter parts the reward
/// popup shows. Assets another part of the game registered first are kept.
/// </summary>
public static partial class GameScenes
{
    /// <summary>
    /// Assigned only when the FixingItemPreview builder below runs, so it stays null until such a
    /// scene is built and then points at the latest one.
    /// </summary>
    public static FixingPreviewScene FixingPreview { get; private set; }
    /// <summary>
    /// Assigned only when the BaseFixingRoom builder runs; null before the first build.
    /// </summary>
    public static FixingRoomScene FixingRoom { get; private set; }

    /// <summary>
    /// The lambdas only run later, when a scene with that level name is built; board tiles and
    /// popups, by contrast, are registered right away on each call.
    /// </summary>
    static partial void RegisterFixing()
    {
        GameBoot.SceneBuilders[LevelId.FixingItemPreview.ToString()] = root => FixingPreview = new FixingPreviewScene(root);
        GameBoot.SceneBuilders[LevelId.BaseFixingRoom.ToString()] = root => FixingRoom = new FixingRoomScene(root);
        // Reads and parses the plate presets config immediately, so the config text asset must be
        // loadable when this registration runs.
        FixingAssets.RegisterBoardTiles();
        FixingAssets.RegisterPopups();
    }
}

/// <summary>FixingItemPreview: the appliance watcher, its camera and fade, the check label and an NPC.</summary>
public class FixingPreviewScene
{
    public readonly WatchApplianceController Controller;
    public readonly tk2dCamera Camera;
    public readonly DawLabel DawLabel;
    public readonly Npc2D Npc;

    /// <summary>
    /// The camera, fade, label and NPC are created before the controller because the last four
    /// SetField calls pass references to them.
    /// </summary>
    public FixingPreviewScene(Transform root)
    {
        // The tk2dCamera is added to the same object as the Unity Camera; at z -10 it sits in
        // front of content at z 0.
        Camera = GameBoot.Add<Camera>("Main Camera", root).gameObject.AddComponent<tk2dCamera>();
        Camera.transform.localPosition = new Vector3(0, 0, -10);
        GameBoot.Add<BGMusicController>("BGMusicController", root);
        // The fade is parented to the camera so it follows the view; it reaches the controller as
        // _blackFade below.
        var blackFade = GameBoot.Add<SpriteRenderer>("BlackFade", Camera.transform);

        DawLabel = GameBoot.Add<DawLabel>("DawLabel", root);
        // The label's only check mark is one SVGRenderer child, passed as a one-item list.
        GameBoot.SetField(DawLabel, "_svgSprites", new List<SVGRenderer> { GameBoot.Add<SVGRenderer>("Check", DawLabel.transform) });
        GameBoot.SetField(DawLabel, "_showTime", 0.5f);

        // The NPC sits 8 units below the root; it is the single entry of the controller's _npc2Ds
        // list, and its speech list holds one voice key.
        Npc = GameBoot.Add<Npc2D>("Npc", root);
        Npc.transform.localPosition = new Vector3(0, -8, 0);
        GameBoot.SetField(Npc, "_showTime", 1f);
        GameBoot.SetField(Npc, "_voiceSpeechList", new List<string> { "v_simka_1" });

        // Created last, after everything it references; its four fields are filled from objects
        // built above.
        Controller = GameBoot.Add<WatchApplianceController>("WatchApplianceController", root);
        GameBoot.SetField(Controller, "_camera", Camera);
        GameBoot.SetField(Controller, "_blackFade", blackFade);
        GameBoot.SetField(Controller, "_npc2Ds", new List<Npc2D> { Npc });
        GameBoot.SetField(Controller, "_dawLabel", DawLabel);
    }
}

/// <summary>
/// BaseFixingRoom: camera, board (Plate + FixingData), repair controller, tool bar, trash box and
/// the bucket for removed parts, the idle tutorial, and the mini-game controller of this step.
/// The UI locker is a collider in front of the board and tool bar; the bucket is in front of it.
/// </summary>
public class FixingRoomScene
{
    public readonly Camera Camera;
    public readonly FixingPlateController Controller;
    public readonly Plate Plate;
    public readonly ToolBar ToolBar;
    public readonly TrashBox TrashBox;
    public readonly TutorialController Tutorial;
    public readonly MiniGameController MiniGame;

    /// <summary>
    /// Built in dependency order: the shared tools come before FixingData and ToolBar, the plate,
    /// tool bar and trash box before FixingPlateController, and only then the back references from
    /// ToolBar and TrashBox to the controller.
    /// </summary>
    public FixingRoomScene(Transform root)
    {
        Camera = GameBoot.Add<Camera>("Main Camera", root);
        Camera.transform.localPosition = new Vector3(0, 0, -10);
        // An orthographic size of 7 shows 14 world units from the bottom to the top of the screen.
        Camera.orthographicSize = 7;
        GameBoot.Add<BGMusicController>("BGMusicController", root);
        // An empty holder, handed to the controller as _bg.
        var background = new GameObject("Background").transform;
        background.SetParent(root, false);

        // At z -5 with a 30 by 20 face, the locker lies between the camera at z -10 and both the
        // board at z 0 and the tool bar at z -2; the bucket at z -8 stays nearer the camera than
        // the locker.
        var uiLocker = GameBoot.Add<BoxCollider>("UiLocker", root);
        uiLocker.transform.localPosition = new Vector3(0, 0, -5);
        uiLocker.size = new Vector3(30, 20, 1);

        Plate = GameBoot.Add<Plate>("Plate", root);
        // Tiles are offset by (-4.28, -3) inside the plate, and both plugs start at the tiles'
        // origin.
        var tiles = Blank("Tiles", Plate.transform, new Vector3(-4.28f, -3, 0));
        GameBoot.SetField(Plate, "_tileParent", tiles);
        GameBoot.SetField(Plate, "_inPlug", Blank("InPlug", tiles, Vector3.zero));
        GameBoot.SetField(Plate, "_outPlug", Blank("OutPlug", tiles, Vector3.zero));

        // This one list instance goes to both FixingData._allTools and ToolBar._allTools, so both
        // refer to the same three tool objects.
        var tools = new List<BaseFixingTool>
        {
            FixingAssets.Tool<ScrewDriverTool>("ScrewDriver", ToolId.ScrewDriver),
            FixingAssets.Tool<SolderIronTool>("SolderIron", ToolId.SolderIron),
            FixingAssets.Tool<SpongeTool>("Sponge", ToolId.Sponge),
        };
        // FixingData starts with empty lists for plates, schemes, tiles, components and dirt; only
        // the tool list is filled here.
        var fixingData = GameBoot.Add<FixingData>("FixingData", root);
        GameBoot.SetField(fixingData, "_plates", new List<PlateJson>());
        GameBoot.SetField(fixingData, "_shemes", new List<string>());
        GameBoot.SetField(fixingData, "_plateTiles", new List<PlateTile>());
        GameBoot.SetField(fixingData, "_radioComponents", new List<RadioComponent>());
        GameBoot.SetField(fixingData, "_dirts", new List<BaseBreakable>());
        GameBoot.SetField(fixingData, "_allTools", tools);

        // Unity raises trigger events only when one of the two colliders has a Rigidbody, so the
        // trash box gets a kinematic body without gravity that stays put. The 40-unit depth spans
        // z -20 to 20, so dragged items at any of the scene's depths can overlap it.
        TrashBox = GameBoot.Add<TrashBox>("TrashBox", Blank("TrashBoxHolder", root, new Vector3(9, -3, 0)));
        var trashCollider = TrashBox.gameObject.AddComponent<BoxCollider>();
        trashCollider.isTrigger = true;
        trashCollider.size = new Vector3(3, 3, 40);
        var trashBody = TrashBox.gameObject.AddComponent<Rigidbody>();
        trashBody.isKinematic = true;
        trashBody.useGravity = false;

        // The tutorial gets an empty object list in this scene.
        Tutorial = GameBoot.Add<TutorialController>("TutorialController", root);
        Tutorial._tutorialGameObjects = new List<GameObject>();

        // The tool bar hangs from an anchor at (-10, 4, -2); its slots are instanced from a
        // separate ItemSlot prefab and start as an empty list.
        ToolBar = GameBoot.Add<ToolBar>("ToolBar", Blank("ToolBarAnchor", root, new Vector3(-10, 4, -2)));
        GameBoot.SetField(ToolBar, "_slotPrefab", EngineHost.CreatePrefab("ItemSlot").AddComponent<ItemSlot>());
        GameBoot.SetField(ToolBar, "_allTools", tools);
        GameBoot.SetField(ToolBar, "_slots", new List<ItemSlot>());
        GameBoot.SetField(ToolBar, "_camera", Camera);
        GameBoot.SetField(ToolBar, "_tutorialController", Tutorial);

        // The controller is built after the plate, data, tool bar and trash box because its fields
        // take all of them, including the locker's GameObject rather than the collider.
        Controller = GameBoot.Add<FixingPlateController>("FixingPlateController", root);
        GameBoot.SetField(Controller, "Camera", Camera);
        GameBoot.SetField(Controller, "UiLocker", uiLocker.gameObject);
        GameBoot.SetField(Controller, "_plate", Plate);
        GameBoot.SetField(Controller, "_fixingData", fixingData);
        GameBoot.SetField(Controller, "_breakComponentCount", 2);
        GameBoot.SetField(Controller, "ToolBar", ToolBar);
        GameBoot.SetField(Controller, "TrashBox", TrashBox);
        GameBoot.SetField(Controller, "_radioComponents", new List<RadioComponent>());
        GameBoot.SetField(Controller, "_activeNodes", new List<ComponentNode>());
        GameBoot.SetField(Controller, "_bg", background);
        // The bucket sits at (-10, -5.5, -8), the nearest object to the camera in this scene.
        Controller.BrokenComponentsBucket = Blank("BrokenComponentsBucket", root, new Vector3(-10, -5.5f, -8));
        // These back references can only be set now that the controller exists; until this point
        // ToolBar and TrashBox have no controller.
        GameBoot.SetField(ToolBar, "_fixingPlateController", Controller);
        GameBoot.SetField(TrashBox, "_fixingController", Controller);

        // The mini-game controller is added last and takes no references to the other objects,
        // only the two ids.
        MiniGame = GameBoot.Add<MiniGameController>("MiniGameController", root);
        GameBoot.SetField(MiniGame, "_gameActionId", GameActionId.MiniGame);
        GameBoot.SetField(MiniGame, "_miniGame", MiniGameId.BaseFixingRoom);
    }

    /// <summary>
    /// SetParent with false keeps local values, and localPosition is then set relative to the
    /// parent. Unlike FixingAssets.Blank, this one returns the Transform.
    /// </summary>
    private static Transform Blank(string name, Transform parent, Vector3 localPosition)
    {
        var blank = new GameObject(name).transform;
        blank.SetParent(parent, false);
        blank.localPosition = localPosition;
        return blank;
    }
}

/// <summary>The engine assets of the repair, registered under the Resources paths the code loads.</summary>
public static class FixingAssets
{
    /// <summary>
    /// Every variant of Configs/PlatePresetsData: a tile with a screwed part and a soldered one
    /// (the soldered one can also be made dirty), and connectors on each side.
    /// </summary>
    public static void RegisterBoardTiles()
    {
        // The preset index picks both parts through preset % 3. For example, preset 0 gets Chip
        // and Resistor and preset 4 gets Cooler and Capacitor, so presets three apart share parts.
        var presets = JsonConvert.DeserializeObject<List<PlateJson>>(Resources.Load<TextAsset>("Configs/PlatePresetsData").text);
        var screwed = new[] { ComponentId.Chip, ComponentId.Cooler, ComponentId.Monitor };
        var soldered = new[] { ComponentId.Resistor, ComponentId.Capacitor, ComponentId.Transistor };
        for (var preset = 0; preset < presets.Count; preset++)
        {
            foreach (var variant in presets[preset].Variants)
            {
                // Each variant name becomes both the prefab name and the end of its resource path,
                // and every variant of a preset gets the same pair of parts.
                var tile = EngineHost.CreatePrefab(variant).AddComponent<UniversalPlateTile>();
                // Each side gets four empty connector objects at the tile origin, named from the
                // field without its leading underscore, e.g. upConnectors0 to upConnectors3.
                foreach (var side in new[] { "_upConnectors", "_downConnectors", "_leftConnectors", "_rightConnectors" })
                {
                    var connectors = new List<GameObject>();
                    for (var i = 0; i < 4; i++)
                    {
                        connectors.Add(Blank(side.TrimStart('_') + i, tile.transform, Vector3.zero));
                    }

                    GameBoot.SetField(tile, side, connectors);
                }

                // The screwed part sits 1.2 units left of the tile centre and the soldered part
                // 1.2 units right.
                GameBoot.SetField(tile, "_radioComponents", new List<RadioComponent>
                {
                    Part(tile.transform, screwed[preset % 3], ToolId.ScrewDriver, -1.2f),
                    Part(tile.transform, soldered[preset % 3], ToolId.SolderIron, 1.2f),
                });
                // The path is the folder prefix plus the variant name, the same string used for
                // the prefab.
                EngineHost.RegisterResource("MiniGameFixing/Board/" + variant, tile.gameObject);
            }
        }
    }

    /// <summary>A board tool prefab: its sprite, and the interactive point at the tip, behind the tool's collider.</summary>
    public static T Tool<T>(string name, ToolId toolId) where T : BaseFixingTool
    {
        // A new prefab is created on every call, so each scene build gets its own set of tools.
        var tool = EngineHost.CreatePrefab(name).AddComponent<T>();
        tool.ToolId = toolId;
        // Visuals hang under the Sprite child; the interactive point sits one unit below its
        // origin and one unit further along z.
        var sprite = Blank("Sprite", tool.transform, Vector3.zero);
        GameBoot.SetField(tool, "Sprite", sprite.transform);
        GameBoot.SetField(tool, "InteractivPoint", Blank("InteractivPoint", sprite.transform, new Vector3(0, -1, 1)).transform);
        GameBoot.SetField(tool, "IconAngle", 0f);
        GameBoot.SetField(tool, "_svgSprites", new List<SVGRenderer> { GameBoot.Add<SVGRenderer>("Svg", sprite.transform) });
        // Tools are held one unit above the grab point, while board parts use a zero offset.
        SetDragItem(tool, new Vector3(0, 1, 0));
        // Matching on the runtime type adds children for each tool kind; any other BaseFixingTool
        // subtype gets none of them.
        switch (tool)
        {
            case ScrewDriverTool _:
                GameBoot.SetField(tool, "_rotObj", Blank("Rotation", sprite.transform, Vector3.zero));
                break;
            case SolderIronTool _:
                GameBoot.SetField(tool, "_hotTip", GameBoot.Add<SpriteRenderer>("HotTip", sprite.transform));
                GameBoot.SetField(tool, "_smoke", GameBoot.Add<ParticleSystem>("Smoke", sprite.transform));
                break;
            case SpongeTool _:
                GameBoot.SetField(tool, "_dirt", GameBoot.Add<ParticleSystem>("Dirt", sprite.transform));
                break;
        }

        return tool;
    }

    /// <summary>
    /// The Win, Rate and NewHeliPart popups (Configs/PopupsConfig paths), each closed by its close
    /// button; the rate popup's asks first (PopupRate.CloseButtonClick). The rate page holds the
    /// smiles of power 1 to 5, the feedback page the letter and its send button.
    /// </summary>
    public static void RegisterPopups()
    {
        // Win and NewHeliPart use the Popup defaults, and Rate passes its close handler by nameof,
        // so a rename of that method carries over here.
        GameScenes.Popup<PopupWin>(PopupId.Win);
        GameScenes.Popup<PopupNewHeliPart>(PopupId.NewHeliPart);
        var rate = GameScenes.Popup<PopupRate>(PopupId.Rate, PopupType.Window, nameof(PopupRate.CloseButtonClick));
        // Both pages are read back from fields of the built popup, so Popup must have filled
        // _pageRate and _pageFeedBack before these lines run.
        var ratePage = GameBoot.GetField<GameObject>(rate, "_pageRate");
        // Five smiles, each with a back reference to the rate popup and its own power from 1 to 5.
        for (var power = 1; power <= 5; power++)
        {
            var smile = GameBoot.Add<PopupRateSmile>("Smile" + power, ratePage.transform);
            GameBoot.SetField(smile, "_popupRate", rate);
            GameBoot.SetField(smile, "_power", power);
        }

        var feedbackPage = GameBoot.GetField<GameObject>(rate, "_pageFeedBack").transform;
        var send = GameBoot.Add<FeedBackButton>("Send", feedbackPage);
        // The letter text is a sibling of the send button on the feedback page and is wired into
        // the button's _textLetterBody field.
        GameBoot.SetField(send, "_textLetterBody", GameBoot.Add<TMPro.TextMeshPro>("Letter", feedbackPage));
    }

    /// <summary>A board part with its break/clean looks, solder spots, bolts, dirt and its break animation.</summary>
    private static RadioComponent Part(Transform tile, ComponentId id, ToolId toolId, float x)
    {
        // The object is named after the component id and placed at the given x on the tile; it
        // stores the tool id passed in, ScrewDriver or SolderIron from RegisterBoardTiles.
        var part = GameBoot.Add<RadioComponent>(id.ToString(), tile);
        part.transform.localPosition = new Vector3(x, 0, 0);
        part.FixingToolId = toolId;
        GameBoot.SetField(part, "_componentId", id);
        GameBoot.SetField(part, "BreakableType", BreakableTypeId.RadioComponent);
        GameBoot.SetField(part, "_solderSpots", new List<SpriteRenderer> { GameBoot.Add<SpriteRenderer>("Solder", part.transform) });
        // Two bolt objects, both at the part's origin.
        GameBoot.SetField(part, "_bolts", new List<Transform> { Blank("Bolt1", part.transform, Vector3.zero).transform, Blank("Bolt2", part.transform, Vector3.zero).transform });
        GameBoot.SetField(part, "_dirt", new List<SVGRenderer> { GameBoot.Add<SVGRenderer>("Dirt", part.transform) });
        GameBoot.SetField(part, "_svgSprites", new List<SVGRenderer> { GameBoot.Add<SVGRenderer>("Svg", part.transform) });
        GameBoot.SetField(part, "_breakObj", Blank("Broken", part.transform, Vector3.zero));
        GameBoot.SetField(part, "_cleanObj", Blank("Clean", part.transform, Vector3.zero));
        GameBoot.SetField(part, "_staticObj", Blank("Static", part.transform, Vector3.zero));
        GameBoot.SetField(part, "_solderingParticles", GameBoot.Add<ParticleSystem>("Soldering", part.transform));
        part.InteractivePoint = Blank("InteractivePoint", part.transform, Vector3.zero).transform;
        SetDragItem(part, Vector3.zero);

        // Monitor gets MonitorAnimation, Cooler gets CoolerAnimation, and every other id gets
        // RadioComponentSparks. With RegisterBoardTiles's ids, that means Chip and all three
        // soldered parts spark.
        AbstractRadioComponentAnimation animation = id == ComponentId.Monitor ? part.gameObject.AddComponent<MonitorAnimation>()
            : id == ComponentId.Cooler ? part.gameObject.AddComponent<CoolerAnimation>()
            : part.gameObject.AddComponent<RadioComponentSparks>();
        // The animation is linked back to its part before Prefabs.Fill runs on it.
        GameBoot.SetField(animation, "_detail", part);
        Prefabs.Fill(animation, 1);
        return part;
    }

    /// <summary>
    /// Shared drag defaults: unit icon and hold sizes and empty common sprite lists; only the hold
    /// offset varies per caller.
    /// </summary>
    private static void SetDragItem(DragItem item, Vector3 holdOffset)
    {
        GameBoot.SetField(item, "IconSize", Vector3.one);
        GameBoot.SetField(item, "HoldSize", Vector3.one);
        GameBoot.SetField(item, "HoldOffset", holdOffset);
        GameBoot.SetField(item, "_svgCommonSprites", new List<SVGRenderer>());
        GameBoot.SetField(item, "_commonSprites", new List<SpriteRenderer>());
    }

    /// <summary>
    /// Returns the GameObject, so callers that need a Transform take .transform from the result.
    /// </summary>
    private static GameObject Blank(string name, Transform parent, Vector3 localPosition)
    {
        var blank = new GameObject(name);
        blank.transform.SetParent(parent, false);
        blank.transform.localPosition = localPosition;
        return blank;
    }
}
