/*
 * Plays single mini-games and checks reusable UI parts in isolation: catching sparks up to a part
 * reward, the full-screen wash with its brush, text layouts that follow a language change,
 * notch-aware anchors, and drag-and-drop or tap items placed on matching sockets. Mini-game levels
 * are reached through the debug cheat panel by LoadLevel. UI parts are built on a GameObject kept
 * inactive until their private fields are set and injected, so their Awake and OnEnable see a
 * complete setup. Drag items use the small DropSocket, DropPart, TapPart and ClickPart classes at
 * the end, whose ids decide which socket takes them.
 */
using System.Collections.Generic;
using System.Linq;
using Common.TextFormating;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MiniGamesAndUiPartsTests
{
    [Fact]
    public void CaughtSparksFillTheBarAndTheTargetEndsTheGameWithAPartReward()
    {
        LoadLevel(LevelId.CatchSparks);
        var scene = MiniGameScenes.CatchSparks;
        var start = Time.time;
        // After 2.5 s sparks have started to spawn while the bar is still empty.
        EngineHost.RunSeconds(2.5f);
        var first = scene.Sparks();
        // The limit is checked with <=, so one more than the limit waits on screen.
        Assert.Equal(2, first.Count);
        Assert.Equal("0 / 3", scene.BarLabel.text);
        Assert.True(EngineHost.RunUntil(() => first[0] == null, 400));
        // The first spark came after 1 s and lives at least 4 s before its 0.5 s fade.
        Assert.True(Time.time - start >= 5.5f);

        Sparkle caught = null;
        // Each round waits for a spark whose collider is enabled, since only those can be caught,
        // then taps it and waits for the counter.
        for (var catches = 1; catches <= CatchSparksScene.CatchesToWin; catches++)
        {
            Assert.True(EngineHost.RunUntil(() => scene.Sparks().Any(s => s.GetComponent<Collider>().enabled), 600));
            caught = scene.Sparks().First(s => s.GetComponent<Collider>().enabled);
            Assert.True(GameBoot.Tap(caught));
            Assert.True(EngineHost.RunUntil(() => scene.BarLabel.text == catches + " / 3", 600));
            EngineHost.RunSeconds(0.6f);
            // The bar mask moves by a third of BarMaxX per catch; after 2 catches it is at 2/3 of
            // BarMaxX.
            Assert.Equal(catches * CatchSparksScene.BarMaxX / 3, scene.BarMask.localPosition.x, 3);
        }

        Assert.Equal(CatchSparksScene.CatchesToWin, scene.Cleaner.CatchedSparkleCount);
        // The last caught spark is moved under the cleaner's trash storage and its particle is
        // reset to the local origin.
        Assert.Same(GameBoot.GetField<Transform>(scene.Cleaner, "_trashStorage"), caught.transform.parent);
        Assert.Equal(Vector3.zero, GameBoot.GetField<ParticleSystem>(caught, "_mainParticle").transform.localPosition);
        // Reaching the target stops the repeating spawn invoke.
        Assert.False(scene.Controller.IsInvoking("SpawnSparkleLoop"));

        var popups = GameBoot.Container.Resolve<PopupManager>();
        EngineHost.RunSeconds(3.5f);
        // Within 3.5 s of the last catch the reward popup opens, and the reward is recorded in
        // prefs and in GameData.
        Assert.Equal(PopupId.NewHeliPart, popups.LastPopupId);
        Assert.Equal("Standart", PlayerPrefs.GetString("LastRewardedHeliName"));
        Assert.Equal(1, PlayerPrefs.GetInt("LastRewardedHeliPallete"));
        Assert.Equal(2, GameBoot.Container.Resolve<GameData>().HeliPartsData[0].CabineProgress);
        // The heli parts data is saved as JSON in PlayerPrefs, so the new progress survives a
        // restart.
        Assert.Contains("\"CabineProgress\":2", PlayerPrefs.GetString("Game.HeliPartsData"));

        Assert.True(GameBoot.Tap(Object.FindObjectOfType<PopupNewHeliPart>().GetComponentInChildren<PopupCloseButton>()));
        var cycle = GameBoot.Container.Resolve<CycleController>();
        // Closing the reward popup finishes the MiniGame action and moves on to the Garage.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.Garage.ToString(), 600));
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.MiniGame].State);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FullScreenWashShowsANewIconAndTheBrushRubsUnderTheFinger()
    {
        LoadLevel(LevelId.FullScreenWash, () => PlayerPrefs.SetInt("lastGameIcon", 1));
        var scene = MiniGameScenes.FullScreenWash;
        EngineHost.RunFrames(2);
        // With icon 1 saved as the last one, the level shows exactly one other icon and saves its
        // index for the next run.
        var shown = scene.Icons.FindIndex(i => i.activeSelf);
        Assert.NotEqual(1, shown);
        Assert.Single(scene.Icons, i => i.activeSelf);
        Assert.Equal(shown, PlayerPrefs.GetInt("lastGameIcon"));
        Assert.False(Field<GameObject>(scene.Controller, "_dirt").activeSelf);
        Assert.True(Field<GameObject>(scene.Controller, "_canvas").activeSelf);
        var texture = Field<Camera>(scene.Controller, "_renderCamera").targetTexture;
        // The render texture is half the screen's width, and the brush mesh draws with that same
        // texture.
        Assert.Equal(Screen.width / 2, texture.width);
        Assert.Same(texture, Field<MeshRenderer>(scene.Controller, "_meshBrush").sharedMaterial.mainTexture);

        var brush = Field<Transform>(scene.Controller, "_brush");
        var finger = new Vector2(1500, 300);
        Input.SetMousePosition(finger);
        Input.SetTouches(new Touch(0, finger, TouchPhase.Moved));
        EngineHost.RunFrames(1);
        // The finger's world point is taken at a depth of 10 from the Watcher camera.
        var under = scene.Watcher.ScreenToWorldPoint(new Vector3(finger.x, finger.y, 10));
        Assert.Equal(under.x, brush.position.x, 3);
        // The brush sits at the finger's x but above it, so the finger does not hide it.
        Assert.True(brush.position.y > under.y);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TextLayoutsFollowALanguageChange()
    {
        GameBoot.Boot();
        var localization = GameBoot.Container.Resolve<ILocalizationController>();
        localization.LocalizationChange("en");
        var root = new GameObject("Texts");
        // Kept inactive until the fields are set and injection is done, so the formaters first run
        // with everything in place.
        root.SetActive(false);
        var title = Label(root, "Title", "Common.AppName");
        title.rectTransform.sizeDelta = new Vector2(40, 5);
        var side = root.AddComponent<SidePivotFormater>();
        var left = Pivot(side, "_leftPivot", root, 0.5f);
        var right = Pivot(side, "_rightPivot", root, 0.5f);
        GameBoot.SetField(side, "_textMesh", title);
        var list = root.AddComponent<VerticalListFormater>();
        var yes = Label(root, "Yes", "Common.Yes");
        GameBoot.SetField(list, "_list", new List<TextMeshPro> { title, yes });
        GameBoot.SetField(list, "_offset", 0.5f);
        var rebuilds = 0;
        list.OnRebuild += () => rebuilds++;
        GameBoot.Container.InjectGameObject(root);
        root.SetActive(true);
        EngineHost.RunFrames(2);

        // The text is left-aligned in a 40-unit rect at x 0, so it starts at -20.
        Assert.Equal(-20 + title.renderedWidth + 0.5f, right.position.x, 3);
        Assert.Equal(-20 - 0.5f, left.position.x, 3);
        // The second label goes below the first by the title's height plus the 0.5 offset.
        Assert.Equal(-(title.renderedHeight + 0.5f), yes.transform.localPosition.y, 3);
        var englishRight = right.position.x;

        localization.LocalizationChange("ru");
        EngineHost.RunFrames(1);
        Assert.Equal(localization.GetText("Common.AppName"), title.text);
        Assert.Equal(-20 + title.renderedWidth + 0.5f, right.position.x, 3);
        Assert.NotEqual(englishRight, right.position.x);
        // Two rebuilds: the first layout and the one after the change to Russian.
        Assert.Equal(2, rebuilds);

        // A language change while the texts are hidden: they are laid out again when shown.
        root.SetActive(false);
        localization.LocalizationChange("en");
        root.SetActive(true);
        EngineHost.RunFrames(1);
        // A change made while hidden is applied when the texts are shown again, back to the
        // English position.
        Assert.Equal(englishRight, right.position.x, 3);
        // Space is a debug build's key alone.
        Input.PressKey(KeyCode.Space);
        EngineHost.RunFrames(2);
        Assert.Equal("en", localization.CurrentLanguageCode);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NotchAnchorsMoveByTheNotchOffsetOnAPhoneWithANotchAndStayOnOthers()
    {
        GameBoot.Boot(() =>
        {
            Screen.width = 2436;
            // A 2436 by 1125 landscape screen.
            Screen.height = 1125;
        });
        var anchorObject = new GameObject("TopLeftButtons");
        anchorObject.SetActive(false);
        var anchor = anchorObject.AddComponent<tk2dCameraAnchor>();
        anchor.AnchorOffsetPixels = new Vector2(20, -20);
        anchorObject.AddComponent<IPhoneXAnchor>();
        GameBoot.Container.InjectGameObject(anchorObject);
        // The anchor is enabled only after injection, and with no notch it keeps its offset.
        anchorObject.SetActive(true);
        Assert.False(DeviceInfo.IsIphoneX);
        Assert.Equal(new Vector2(20, -20), anchor.AnchorOffsetPixels);

        anchor.AnchorOffsetPixels = Vector2.zero;
        Screen.orientation = ScreenOrientation.LandscapeRight;
        EngineHost.RunFrames(1);
        // After an orientation change the anchor puts back its starting offset, even though the
        // offset was cleared in between.
        Assert.Equal(new Vector2(20, -20), anchor.AnchorOffsetPixels);

        // A phone with a notch, as the device reports it (the Android build's own check says none).
        var isIphoneX = typeof(DeviceInfo).GetProperty(nameof(DeviceInfo.IsIphoneX));
        // IsIphoneX is static and set by reflection, so it must be put back in finally or later
        // tests would see a notch.
        isIphoneX.SetValue(null, true);
        try
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            EngineHost.RunFrames(1);
            // The notch adds 90 pixels to x in LandscapeLeft and 40 in LandscapeRight, on top of
            // the starting 20.
            Assert.Equal(new Vector2(20 + 90, -20), anchor.AnchorOffsetPixels);
            Screen.orientation = ScreenOrientation.LandscapeRight;
            EngineHost.RunFrames(1);
            Assert.Equal(new Vector2(20 + 40, -20), anchor.AnchorOffsetPixels);
        }
        finally
        {
            isIphoneX.SetValue(null, false);
        }
    }

    [Fact]
    public void DraggedItemIsPlacedOnAMatchingTargetAndGoesBackFromAWrongOne()
    {
        EngineHost.Reset();
        var slot = Table(out var good, out var wrong);
        var part = Item<DropPart>(slot);
        part.Id = 1;
        EngineHost.RunFrames(1);

        // Dropped on the socket for id 2, the id 1 part is refused: dragging is off while it flies
        // back to its slot, and on again after 0.6 s.
        Drag(part, wrong.transform.position);
        Assert.False(part.DragEnabled);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(Vector3.zero, part.transform.localPosition);
        Assert.True(part.DragEnabled);
        Assert.Null(part.PlacedOn);

        // Dropped on its own socket, it is placed and snaps to the socket's position.
        Drag(part, good.transform.position);
        Assert.Same(good, part.PlacedOn);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(good.transform.position, part.transform.position);

        // AbstractDragAndClickItem2: a short tap places the item on its own target.
        var tapped = Item<TapPart>(slot);
        tapped.Id = 2;
        tapped.Target = wrong;
        EngineHost.RunFrames(1);
        tapped.GetComponent<tk2dUIItem>().SimulateClick();
        // A short click places the item on its own target without any drag; the socket's id 2
        // matches the item's.
        Assert.Same(wrong, tapped.PlacedOn);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FingerDraggedItemFollowsTheTouchToItsTargetAndATapSendsIt()
    {
        EngineHost.Reset();
        var camera = new GameObject("Camera").AddComponent<Camera>();
        // Tagged MainCamera so that Camera.main finds it.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -20);
        var slot = Table(out var good, out var wrong);
        var item = Item<ClickPart>(slot);
        item.Id = 1;
        EngineHost.RunFrames(1);

        FingerDrag(item, camera, wrong.transform.position);
        // The item follows the finger in y to the wrong socket, is not placed, and flies back to
        // its slot.
        Assert.Equal(wrong.transform.position.y, item.transform.position.y, 3);
        Assert.Null(item.PlacedOn);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(Vector3.zero, item.transform.localPosition);

        // Half a unit off the centre still lands inside the socket's 2 by 2 collider.
        FingerDrag(item, camera, good.transform.position + new Vector3(0.3f, 0.3f, 0));
        Assert.Same(good, item.PlacedOn);

        var tapped = Item<ClickPart>(slot);
        tapped.Id = 1;
        tapped.Target = good;
        EngineHost.RunFrames(1);
        // A click sends the item straight to its target.
        tapped.uiItem.SimulateClick();
        Assert.Same(good, tapped.PlacedOn);

        // Dragging turned off while the finger holds the item: letting go still ends the drag.
        tapped.uiItem.SimulateDown(camera.WorldToScreenPoint(tapped.transform.position));
        EngineHost.RunFrames(1);
        tapped.DragEnabled = false;
        tapped.uiItem.SimulateRelease();
        Assert.False(tapped.DragInProgress);
        tapped.uiItem.SimulateMove(camera.WorldToScreenPoint(wrong.transform.position));
        EngineHost.RunFrames(1);
        // After the release the drag is over, so moving the finger no longer moves the item.
        Assert.NotEqual(wrong.transform.position.y, tapped.transform.position.y, 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>The level opened from the cheat panel's level list (a debug build), as a tester reaches it.</summary>
    private static void LoadLevel(LevelId level, System.Action afterReset = null)
    {
        GameBoot.Boot(() =>
        {
            Debug.isDebugBuild = true;
            afterReset?.Invoke();
        });
        Assert.True(GameBoot.PlayLogo(30));
        // A debug build shows the cheat panel, whose "Change\nlevel" button opens the list of
        // levels by name.
        GUI.QueuePress("Change\nlevel");
        EngineHost.RunSeconds(1f);
        GUI.QueuePress(level.ToString());
        // The level is open once the active scene's name equals the level id.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == level.ToString(), 600));
    }

    private static T Field<T>(object target, string name) => GameBoot.GetField<T>(target, name);

    private static TextMeshPro Label(GameObject root, string name, string key)
    {
        var text = TestSupport.AddChild(root, name);
        var label = text.AddComponent<LocalizationLabel>();
        var mesh = text.AddComponent<TextMeshPro>();
        GameBoot.SetField(label, "_key", key);
        // The label gets its key and target mesh in its private fields, as a prefab would give
        // them.
        GameBoot.SetField(label, "_labels", new List<TMP_Text> { mesh });
        return mesh;
    }

    private static Transform Pivot(SidePivotFormater formater, string field, GameObject root, float offset)
    {
        var pivot = TestSupport.AddChild(root, field).transform;
        // PivotData is a private nested type, so it is built by reflection with nonPublic set to
        // true.
        var data = System.Activator.CreateInstance(typeof(SidePivotFormater).GetNestedType("PivotData", System.Reflection.BindingFlags.NonPublic), true);
        GameBoot.SetField(data, "_transform", pivot);
        GameBoot.SetField(data, "_offset", offset);
        GameBoot.SetField(formater, field, data);
        return pivot;
    }

    private static T Item<T>(Transform slot) where T : Component
    {
        var item = new GameObject(typeof(T).Name);
        // Inactive until every component is added, so OnEnable runs only once the parts are in
        // place.
        item.SetActive(false);
        item.transform.SetParent(slot, false);
        item.AddComponent<BoxCollider>();
        var ui = item.AddComponent<tk2dUIItem>();
        var component = item.AddComponent<T>();
        if (component is tk2dUIBaseItemControl control)
        {
            // Set in the prefab, so it is there before OnEnable.
            control.uiItem = ui;
        }

        // Activating it now runs OnEnable with the collider, the tk2dUIItem and uiItem all set.
        item.SetActive(true);
        return component;
    }

    /// <summary>The item's slot at x -5, a socket for id 1 at (5, 0) and one for id 2 at (5, 4).</summary>
    private static Transform Table(out DropSocket good, out DropSocket wrong)
    {
        var slot = new GameObject("Slot").transform;
        // The slot is at x -5, so the items start 10 units left of the good socket.
        slot.position = new Vector3(-5, 0, 0);
        good = Socket("Good", 1, new Vector3(5, 0, 0));
        wrong = Socket("Wrong", 2, new Vector3(5, 4, 0));
        return slot;
    }

    private static DropSocket Socket(string name, int id, Vector3 position)
    {
        var socket = new GameObject(name);
        socket.transform.position = position;
        // A 2 by 2 box collider around the socket's centre is what a drop or finger has to hit.
        socket.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
        var target = socket.AddComponent<DropSocket>();
        target.Id = id;
        return target;
    }

    /// <summary>A finger presses the item, drags it (as tk2dUIDragItem moves it) and lets go over the point.</summary>
    private static void Drag(Component item, Vector3 to)
    {
        var ui = item.GetComponent<tk2dUIItem>();
        ui.SimulateDown();
        EngineHost.RunFrames(1);
        // Moved directly between frames, so the release happens over the target point.
        item.transform.position = to;
        EngineHost.RunFrames(1);
        ui.SimulateRelease();
    }

    /// <summary>A finger presses the item where it is on screen, moves to the point and lets go.</summary>
    private static void FingerDrag(ClickPart item, Camera camera, Vector3 to)
    {
        // The points are converted to screen space through the given camera, where the finger
        // would touch.
        item.uiItem.SimulateDown(camera.WorldToScreenPoint(item.transform.position));
        EngineHost.RunFrames(1);
        item.uiItem.SimulateMove(camera.WorldToScreenPoint(to));
        EngineHost.RunFrames(1);
        item.uiItem.SimulateRelease();
    }
}

/// <summary>A socket that takes the items with its id.</summary>
public class DropSocket : AbstractDragAndDropTarget<int>
{
    /// <summary>
    /// The id this socket takes.
    /// </summary>
    public int Id;

    /// <summary>
    /// Any item whose id equals Id matches; all others are refused.
    /// </summary>
    public override bool Compare(int id) => id == Id;
}

/// <summary>
/// A drag-and-drop item that records where it was placed and snaps onto that socket.
/// </summary>
public class DropPart : AbstractDragAndDropItem<int, DropSocket>
{
    public int Id;
    public DropSocket PlacedOn;

    protected override int _id => Id;

    protected override void OnTargetPlace(DropSocket target)
    {
        PlacedOn = target;
        transform.position = target.transform.position;
    }
}

/// <summary>
/// A drag-and-click item whose tap target is the Target field; placing only records the socket.
/// </summary>
public class TapPart : AbstractDragAndClickItem2<int, DropSocket>
{
    public int Id;
    public DropSocket Target;
    public DropSocket PlacedOn;

    protected override int _id => Id;

    protected override DropSocket GetTarget() => Target;

    protected override void OnTargetPlace(DropSocket target) => PlacedOn = target;
}

/// <summary>
/// A finger-drag and click item that takes its target from Target and records where it was placed.
/// </summary>
public class ClickPart : AbstractDragAndClickItem<int, DropSocket>
{
    public int Id;
    public DropSocket Target;
    public DropSocket PlacedOn;

    protected override int _id => Id;

    protected override DropSocket _target => Target;

    protected override void OnTargetPlace(DropSocket target) => PlacedOn = target;
}
