/*
 * Builds the garage scene in code and registers the helicopter part prefabs and garage popups.
 * RegisterGarage maps the Garage level name to a lambda that constructs GarageScene under a root
 * and stores it in Garage. It then reads Configs/HeliPartsData and creates Cabine, Nose and Tail
 * prefabs for each helicopter entry, plus one shared roof and chassis. The GarageScene constructor
 * creates the helicopter with five nodes, the weld effect, the slot bar, phase buttons and one
 * friend button plus one flying friend per FixiFriendId. It then wires these into PhaseController,
 * GarageAnimations, FixiNpcAnimations, TutorialController and finally GarageController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SVGImporter;
using TMPro;
using UnityEngine;

/// <summary>
/// The garage scene as the Unity scene holds it: the camera, the helicopter frame with its nodes,
/// the slot bar, the phase buttons, the friends to pick and their preview, the NPCs, the tutorial,
/// GarageController, GarageInstaller with the weld effect and GarageAnimations.
/// </summary>
public class GarageScene
{
    public readonly Camera Camera;
    public readonly GarageController Controller;
    public readonly PhaseController Phase;
    public readonly PlayerHeli Heli;
    public readonly GarageWeldEffect Weld;
    public readonly List<BaseSlotDetail> Slots;
    public readonly ButtonSwitchPhase Next;
    public readonly ButtonSwitchPhase Back;
    public readonly ButtonGotoCumFriend GotoFriend;
    /// <summary>
    /// Filled in the same loop as FlyFriends, in FixiFriendId order, so index i in both lists
    /// belongs to the same friend; GarageController receives these very list instances.
    /// </summary>
    public readonly List<ButtonCumFriend> Friends = new List<ButtonCumFriend>();
    public readonly List<FlyFriend> FlyFriends = new List<FlyFriend>();
    public readonly FixiePreview Preview;
    public readonly TutorialController Tutorial;
    public readonly GarageAnimations Animations;

    /// <summary>
    /// Heli must be assigned before the Node calls, and every object is created before the
    /// controller that takes it, so the statement order here matters.
    /// </summary>
    public GarageScene(Transform root)
    {
        Camera = GameBoot.Add<Camera>("Main Camera", root);
        // The MainCamera tag lets Unity's Camera.main find this camera; a size of 10 shows 20
        // world units from the bottom to the top of the screen.
        Camera.tag = "MainCamera";
        Camera.orthographicSize = 10f;
        Camera.transform.position = new Vector3(0f, 0f, -10f);
        GameBoot.Add<BGMusicController>("BGMusicController", root);

        // The helicopter root is raised 2 units, and the flying friends are later parented to it
        // too.
        var heliRoot = Child("Heli", root, new Vector3(0f, 2f, 0f));
        Heli = GameBoot.Add<PlayerHeli>("PlayerHeli", heliRoot);
        // Node drops the first five characters of the field name, so "_nodeCabine" becomes a child
        // named "Cabine".
        Node("_nodeCabine", Vector3.zero);
        Node("_nodeNose", new Vector3(4f, 0f, 0f));
        Node("_nodeTail", new Vector3(-5f, 0f, 0f));
        Node("_nodeRoof", new Vector3(0f, 3f, 0f));
        Node("_nodeChassis", new Vector3(0f, -2f, 0f));
        GameBoot.SetField(Heli, "_branchPoints", new List<Transform>());
        Prefabs.Fill(Heli, 1);

        // The weld effect is created first so the installer can take it.
        Weld = Prefabs.CreateObject<GarageWeldEffect>("WeldEffect", root);
        var installer = GameBoot.Add<GarageInstaller>("GarageInstaller", root);
        GameBoot.SetField(installer, "_garageWeldEffect", Weld);

        // The slot bar: a simple, a fittings, a rewarded and a VIP slot.
        Phase = GameBoot.Add<PhaseController>("PhaseController", root);
        // The panel sits 9 units down, and the four slots are spaced 6 units apart at x -9, -3, 3
        // and 9.
        var slotPanel = Child("SlotPanel", root, new Vector3(0f, -9f, 0f));
        Slots = new List<BaseSlotDetail>
        {
            Slot<SimpleSlotDetail>(slotPanel, -9f),
            Slot<FittingsSlotDetail>(slotPanel, -3f),
            Slot<RewardedSlotDetail>(slotPanel, 3f),
            Slot<VipSlotDetail>(slotPanel, 9f),
        };
        GameBoot.SetField(Phase, "_slots", Slots);
        GameBoot.SetField(Phase, "_slotPanelAnchor", slotPanel);
        GameBoot.SetField(Phase, "_heliCarkas", Heli);
        GameBoot.SetField(Phase, "_camera", Camera);

        var gui = Child("GUI", root, Vector3.zero);
        // Back sits at x -15 with power -1 and Next at x 15 with power 1; both share the phase
        // controller.
        Back = PhaseButton("ButtonBack", gui, -15f, -1);
        Next = PhaseButton("ButtonNext", gui, 15f, 1);
        GotoFriend = Button<ButtonGotoCumFriend>("ButtonGotoCumFriend", gui, new Vector3(15f, 4f, 0f));
        GameBoot.SetField(GotoFriend, "_phaseController", Phase);

        // Friend selection sits above the garage, where the camera pans after take-off.
        var friendsRoot = Child("Friends", root, new Vector3(0f, 25f, 0f));
        // Friend i sits at x -15 + 6i, e.g. -15, -9 and -3 for the first three ids.
        var palletes = new List<PreviewPallete>();
        var ids = (FixiFriendId[])Enum.GetValues(typeof(FixiFriendId));
        for (var i = 0; i < ids.Length; i++)
        {
            Friends.Add(Friend(friendsRoot, ids[i], new Vector3(-15f + 6f * i, 0f, 0f)));
            // Each flying friend is a child of the helicopter root and starts inactive.
            var flyFriend = GameBoot.Add<FlyFriend>("Fly" + ids[i], heliRoot);
            GameBoot.SetField(flyFriend, "_fiendId", ids[i]);
            Prefabs.Fill(flyFriend, 1);
            flyFriend.gameObject.SetActive(false);
            FlyFriends.Add(flyFriend);
            // One palette per friend, named after its id, with a white background.
            palletes.Add(new PreviewPallete { Name = ids[i].ToString(), FiendId = ids[i], BgColor = Color.white });
        }

        // The preview shares the friends' root and starts inactive.
        Preview = GameBoot.Add<FixiePreview>("FixiePreview", friendsRoot);
        GameBoot.SetField(Preview, "_palletes", palletes);
        Prefabs.Fill(Preview, 1);
        Preview.gameObject.SetActive(false);

        Animations = GameBoot.Add<GarageAnimations>("GarageAnimations", root);
        GameBoot.SetField(Animations, "_heli", heliRoot);
        GameBoot.SetField(Animations, "_playerHeli", Heli);
        GameBoot.SetField(Animations, "_camera", Camera.transform);
        GameBoot.SetField(Animations, "_gui", gui.gameObject);
        Prefabs.Fill(Animations, 1);

        var npcs = GameBoot.Add<FixiNpcAnimations>("FixiNpcAnimations", root);
        GameBoot.SetField(npcs, "_phaseController", Phase);
        GameBoot.SetField(npcs, "_noLick", Npc(npcs.transform, "Nolik", "v_nolik_10"));
        GameBoot.SetField(npcs, "_simka", Npc(npcs.transform, "Simka", "v_simka_1"));
        GameBoot.SetField(npcs, "_nolickPositions", Points(npcs.transform, "NolikPoint"));
        GameBoot.SetField(npcs, "_simkaPositions", Points(npcs.transform, "SimkaPoint"));
        Prefabs.Fill(npcs, 1);

        Tutorial = GameBoot.Add<TutorialController>("TutorialController", root);
        // The tutorial's objects are the four slot GameObjects, in slot bar order.
        Tutorial._tutorialGameObjects = Slots.Select(s => s.gameObject).ToList();
        GameBoot.SetField(Tutorial, "_playOnAwake", true);

        // Built last, once the phase controller, animations, friend lists and preview all exist.
        Controller = GameBoot.Add<GarageController>("GarageController", root);
        GameBoot.SetField(Controller, "_gameActionId", GameActionId.ConstructHeli);
        GameBoot.SetField(Controller, "_phaseController", Phase);
        GameBoot.SetField(Controller, "_animations", Animations);
        GameBoot.SetField(Controller, "_fiendsOnStatment", Friends);
        GameBoot.SetField(Controller, "_flyFiends", FlyFriends);
        GameBoot.SetField(Controller, "_fixiePreview", Preview);
    }

    /// <summary>Screen position of a world point, as the garage camera shows it.</summary>
    public Vector2 ToScreen(Vector3 world) => Camera.WorldToScreenPoint(world);

    /// <summary>
    /// An instance method because it reads Heli, so it only works once Heli has been assigned.
    /// </summary>
    private void Node(string field, Vector3 localPosition)
    {
        GameBoot.SetField(Heli, field, Child(field.Substring(5), Heli.transform, localPosition));
    }

    /// <summary>
    /// Each slot is named after its concrete type and placed at x on the panel.
    /// </summary>
    private static T Slot<T>(Transform panel, float x) where T : BaseSlotDetail
    {
        var slot = GameBoot.Add<T>(typeof(T).Name, panel);
        slot.transform.localPosition = new Vector3(x, 0f, 0f);
        Prefabs.Fill(slot, 1);
        return slot;
    }

    /// <summary>
    /// The new object's collider must be a BoxCollider, since it is cast to one before being
    /// resized to 3 by 3.
    /// </summary>
    private static T Button<T>(string name, Transform parent, Vector3 position) where T : Component
    {
        var button = GameBoot.Add<T>(name, parent);
        button.transform.localPosition = position;
        ((BoxCollider)button.GetComponent<Collider>()).size = new Vector3(3f, 3f, 1f);
        return button;
    }

    /// <summary>
    /// The power, -1 or 1, is stored on the button next to the shared phase controller.
    /// </summary>
    private ButtonSwitchPhase PhaseButton(string name, Transform parent, float x, int power)
    {
        var button = Button<ButtonSwitchPhase>(name, parent, new Vector3(x, 0f, 0f));
        GameBoot.SetField(button, "_phaseController", Phase);
        GameBoot.SetField(button, "_power", power);
        return button;
    }

    /// <summary>
    /// Each friend gets one body sprite, one mesh, a timer text under TimerPanel and three status
    /// icons typed Free, Ads and Subscribe; _debugIcons stays empty.
    /// </summary>
    private static ButtonCumFriend Friend(Transform parent, FixiFriendId id, Vector3 position)
    {
        var friend = Button<ButtonCumFriend>("Friend" + id, parent, position);
        GameBoot.SetField(friend, "_fiendId", id);
        GameBoot.SetField(friend, "_sprites", new List<SpriteRenderer> { GameBoot.Add<SpriteRenderer>("Body", friend.transform) });
        GameBoot.SetField(friend, "_meshes", new List<Anima2D.SpriteMeshInstance> { GameBoot.Add<Anima2D.SpriteMeshInstance>("Mesh", friend.transform) });
        GameBoot.SetField(friend, "_debugIcons", new List<PlayStatusIcon>());
        GameBoot.SetField(friend, "_tmpTimer", GameBoot.Add<TextMeshPro>("Timer", Child("TimerPanel", friend.transform, Vector3.zero)));
        foreach (var type in new[] { FriendTypeId.Free, FriendTypeId.Ads, FriendTypeId.Subscribe })
        {
            GameBoot.SetField(GameBoot.Add<PlayStatusIcon>("Icon" + type, friend.transform), "_type", type);
        }

        return friend;
    }

    /// <summary>
    /// Each NPC gets an Animator and one voice key, and starts inactive.
    /// </summary>
    private static Npc2D Npc(Transform parent, string name, string voice)
    {
        var npc = GameBoot.Add<Npc2D>(name, parent);
        npc.gameObject.AddComponent<Animator>();
        GameBoot.SetField(npc, "_voiceSpeechList", new List<string> { voice });
        npc.gameObject.SetActive(false);
        return npc;
    }

    /// <summary>
    /// Three points at x -12, -8 and -4, all at y -4.
    /// </summary>
    private static List<Transform> Points(Transform parent, string name)
    {
        return Enumerable.Range(0, 3).Select(i => Child(name + i, parent, new Vector3(-12f + 4f * i, -4f, 0f))).ToList();
    }

    /// <summary>
    /// Internal so the part registration in GameScenes can place contour points with it.
    /// </summary>
    internal static Transform Child(string name, Transform parent, Vector3 localPosition)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent, false);
        child.localPosition = localPosition;
        return child;
    }
}

public static partial class GameScenes
{
    /// <summary>The garage scene that loaded last.</summary>
    public static GarageScene Garage { get; private set; }

    /// <summary>Part size in the world (before the slot's 0.35 scale), the box a finger can press.</summary>
    public static readonly Vector3 HeliPartSize = new Vector3(4f, 3f, 1f);

    static partial void RegisterGarage()
    {
        // The lambda runs for each Garage load and replaces Garage with the newly built scene.
        GameBoot.SceneBuilders[LevelId.Garage.ToString()] = root => Garage = new GarageScene(root);

        // Every helicopter of the config has its Cabine, Nose and Tail; roof and chassis are shared.
        var helis = JsonConvert.DeserializeObject<List<RewardHeliJson>>(Resources.Load<TextAsset>("Configs/HeliPartsData").text);
        foreach (var heli in helis)
        {
            foreach (var part in new[] { HeliPartId.Cabine, HeliPartId.Nose, HeliPartId.Tail })
            {
                // Math.Max gives every part at least one palette, so a PalletesCount of 0 still
                // yields 1.
                RegisterHeliPart($"HeliParts/{heli.Name}/{part}", part, Math.Max(heli.PalletesCount, 1));
            }
        }

        RegisterHeliPart("HeliParts/Roofs/Roof", HeliPartId.Roof, 1);
        RegisterHeliPart("HeliParts/Chassis/Chassis", HeliPartId.Chassis, 1);

        // The popups the garage opens (the locked-part popup's PlayerHeli with its nodes filled).
        Popup<PopupLockedHeliPart>(PopupId.NewHeliBySubscribe);
        Popup<PopupScreenWindow>(PopupId.Push);
    }

    /// <summary>A part prefab: HeliPart with its palettes (one colour per layer), contour points for the weld, a rotor.</summary>
    private static void RegisterHeliPart(string path, HeliPartId id, int palletesCount)
    {
        // The prefab is named after the last path segment, e.g. "HeliParts/Roofs/Roof" gives
        // "Roof".
        var prefab = EngineHost.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
        var custom = prefab.AddComponent<HeliPartCustom>();
        var part = prefab.AddComponent<HeliPart>();
        part.Custom = custom;
        part.HeliPartId = id;
        ((BoxCollider)part.GetComponent<Collider>()).size = HeliPartSize;

        var body = GameBoot.Add<SVGRenderer>("Body", prefab.transform);
        var group = new SvgSpriteGroup();
        GameBoot.SetField(group, "_sprites", new List<SVGRenderer> { body });
        GameBoot.SetField(custom, "_layers", new List<SvgSpriteGroup> { group });
        // Palette i has a red channel of i / count. For a count of 4 that gives 0, 0.25, 0.5 and
        // 0.75, with green fixed at 0.5 and blue at 1.
        GameBoot.SetField(custom, "_palletes", Enumerable.Range(0, palletesCount)
            .Select(i => new HeliPallete { Colors = new List<Color> { new Color(i / (float)palletesCount, 0.5f, 1f) } })
            .ToList());
        // Two contour points, at (-1, 1, 0) and (1, 1, 0).
        GameBoot.SetField(custom, "_contourPath", Enumerable.Range(0, 2)
            .Select(i => GarageScene.Child("Contour" + i, prefab.transform, new Vector3(i * 2f - 1f, 1f, 0f))).ToList());
        // The same body renderer serves as the only layer sprite and the only common SVG.
        GameBoot.SetField(part, "_commonSvGs", new List<SVGRenderer> { body });
        Prefabs.Fill(part, 1);
        // Registered under the full path, which matches the strings built in RegisterGarage.
        EngineHost.RegisterResource(path, prefab);
    }
}
