/*
 * Plays the garage, where the heli is built phase by phase and a friend is picked, by simulating
 * touches on tk2dUI items. LoadGarage boots with optional seeded PlayerPrefs, plays the logo,
 * starts the next cycle action and stores the load time in a static field for the idle hint test.
 * The input helpers turn world positions into screen points, raycast from the garage camera and
 * press the nearest collider that carries a tk2dUIItem, so a tap succeeds only when that item
 * belongs to the intended object. The tests check part placement, the saved heli record, popups,
 * the ad flow, friend selection and camera moves, using fixed waits for animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Advertisment;
using Common.Utils;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GarageTests
{
    /// <summary>
    /// Time at which the garage scene became active. LoadGarage sets it before its three-second
    /// wait.
    /// </summary>
    private static float _loadedAt;

    [Fact]
    public void BuildingInstallsDraggedPartsPhaseByPhaseThenFitsRoofAndChassisAndShowsTheFriends()
    {
        var cycle = LoadGarage();
        var garage = GameScenes.Garage;
        var sound = GameBoot.Container.Resolve<SoundManager>();
        Assert.False(GameBoot.Container.Resolve<PopupManager>().IsAnyPopupsOpened);
        // Every slot starts by offering cabin parts, because the cabin is the first phase.
        Assert.All(garage.Slots, s => Assert.EndsWith("/Cabine", s.GetCurrentHeliPart.ResourcePath));

        var part = garage.Slots[0].GetCurrentHeliPart;
        Drag(part, garage.Heli.GetDetailNode(HeliPartId.Cabine).position);
        Assert.True(sound.IsPlayed("s_heliAssemble_partInstalled"));
        EngineHost.RunSeconds(0.2f);
        // After a short wait, the part is the heli's cabin and is parented to the cabin node. Its
        // resource path and palette are both written into the current heli record.
        Assert.Same(part, garage.Heli.Parts[HeliPartId.Cabine]);
        Assert.Same(garage.Heli.GetDetailNode(HeliPartId.Cabine), part.transform.parent);
        Assert.Equal(part.ResourcePath, cycle.CurrentHeli.Parts[HeliPartId.Cabine]);
        Assert.Equal(part.Custom.CurrentPallete, cycle.CurrentHeli.Palletes[HeliPartId.Cabine]);
        Assert.True(GameBoot.GetField<ParticleSystem>(garage.Weld, "_weldEffect").isPlaying);
        Assert.True(sound.IsPlayed("s_heliAssemble_partSoldering"));
        // After another 1.5 seconds, slot 0 holds a new part object.
        EngineHost.RunSeconds(1.5f);
        Assert.NotNull(garage.Slots[0].GetCurrentHeliPart);
        Assert.NotSame(part, garage.Slots[0].GetCurrentHeliPart);

        foreach (var phase in new[] { HeliPartId.Nose, HeliPartId.Tail })
        {
            // The friend button does nothing during the build, while the forward button moves on
            // to the next phase.
            Assert.False(Tap(garage.GotoFriend));
            Assert.True(Tap(garage.Next));
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(phase, garage.Phase.CurrentPhase);
            Assert.All(garage.Slots, s => Assert.EndsWith("/" + phase, s.GetCurrentHeliPart.ResourcePath));
            // Forward is refused until the current phase has a part.
            Assert.False(Tap(garage.Next));
            Drag(garage.Slots[1].GetCurrentHeliPart, garage.Heli.GetDetailNode(phase).position);
            EngineHost.RunSeconds(1.5f);
            Assert.NotNull(garage.Heli.Parts[phase]);
        }

        // After the tail, forward is refused and the friend button is accepted.
        Assert.False(Tap(garage.Next));
        Assert.True(Tap(garage.GotoFriend));
        EngineHost.RunSeconds(3f);
        // The slot bar is hidden, and the roof and chassis are fitted without any drag.
        Assert.False(garage.Slots[0].transform.parent.gameObject.activeSelf);
        Assert.NotNull(garage.Heli.GetDetailNode(HeliPartId.Roof).GetComponentInChildren<HeliPart>());
        Assert.NotNull(garage.Heli.GetDetailNode(HeliPartId.Chassis).GetComponentInChildren<HeliPart>());
        EngineHost.RunSeconds(10f);
        // After the wait, the camera is at y 25 to three decimals and every friend is on screen.
        Assert.Equal(25f, garage.Camera.transform.position.y, 3);
        Assert.All(garage.Friends, f => Assert.True(OnScreen(GameScenes.Garage.ToScreen(f.transform.position))));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LockedPartsAreNotInstalledAndOpenTheLockedPartPopup()
    {
        // The part rewarded last time is the Sport cabin in palette 2, but only one palette is earned.
        LoadGarage(() => SetReward("Sport", HeliPartId.Cabine, 2, 1));
        var garage = GameScenes.Garage;
        var popups = GameBoot.Container.Resolve<PopupManager>();

        // Slot 3 and then slot 2 are tried; each holds a part that has not been earned yet.
        foreach (var slot in new[] { garage.Slots[3], garage.Slots[2] })
        {
            var part = slot.GetCurrentHeliPart;
            Drag(part, garage.Heli.GetDetailNode(HeliPartId.Cabine).position);
            EngineHost.RunSeconds(1f);
            // The drop is refused: the cabin stays empty, the part goes back to its slot, and the
            // locked-part popup opens.
            Assert.Null(garage.Heli.Parts[HeliPartId.Cabine]);
            Assert.Same(slot.transform, part.transform.parent);
            Assert.Equal(PopupId.NewHeliBySubscribe, popups.LastPopupId);
            var popup = popups.GetComponentInChildren<PopupLockedHeliPart>();
            // The popup is bound to the part's heli and previews the cabin in the dragged part's
            // palette.
            Assert.Same(part.RewardHeli, GameBoot.GetField<RewardHeliJson>(popup, "_heliJson"));
            var shownCabine = popup.GetComponentInChildren<PlayerHeli>().GetDetailNode(HeliPartId.Cabine).GetComponentInChildren<HeliPart>();
            Assert.Equal(part.Custom.CurrentPallete, shownCabine.Custom.CurrentPallete);
            Assert.True(GameBoot.Tap(popup.transform.Find("CloseButton")));
            EngineHost.RunSeconds(1f);
            Assert.False(popups.IsAnyPopupsOpened);
        }

        Assert.True(garage.Slots[3].GetCurrentHeliPart.RewardHeli.IsVipHelicopter);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ThePartRewardedLastTimeIsOfferedInTheRewardedSlotAndInstalls()
    {
        // With a progress of 3, palette 2 is earned, so the same reward can now be installed.
        var cycle = LoadGarage(() => SetReward("Sport", HeliPartId.Cabine, 2, 3));
        var garage = GameScenes.Garage;
        // Slot 2 is the rewarded slot. It shows the rewarded heli's cabin in the saved palette,
        // and its particle effect is playing.
        var part = garage.Slots[2].GetCurrentHeliPart;
        Assert.Equal("HeliParts/Sport/Cabine", part.ResourcePath);
        Assert.Equal(2, part.Custom.CurrentPallete);
        Assert.True(GameBoot.GetField<ParticleSystem>(garage.Slots[2], "_particle").isPlaying);

        Drag(part, garage.Heli.GetDetailNode(HeliPartId.Cabine).position);
        EngineHost.RunSeconds(1f);
        Assert.Same(part, garage.Heli.Parts[HeliPartId.Cabine]);
        Assert.Equal(2, cycle.CurrentHeli.Palletes[HeliPartId.Cabine]);
    }

    [Fact]
    public void AFreeFriendIsChosenAtOnceThenThePreviewShowsTheHeliFliesOffAndCityFlyLoads()
    {
        var cycle = LoadGarage();
        var garage = GameScenes.Garage;
        BuildHeli(garage);

        // The first friend is free, so the same tap selects it.
        Assert.True(Tap(garage.Friends[0]));
        Assert.Equal(FixiFriendId.Nolik, cycle.CurrentFixiFriend);
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.ConstructHeli].State);
        Assert.True(garage.FlyFriends[0].gameObject.activeSelf);
        Assert.True(garage.Preview.gameObject.activeSelf);
        // The preview label shows the localized name of the chosen friend.
        Assert.Equal(GameBoot.Container.Resolve<Localization.ILocalizationController>().GetText("Fixie.Name.Nolik"),
            GameBoot.GetField<TextMeshPro>(garage.Preview, "_tmpLabelName").text);
        EngineHost.RunSeconds(3f);
        Assert.Equal(40f, garage.Camera.transform.localPosition.x);
        Assert.Empty(EngineHost.Exceptions);
        // 7.5 seconds after the tap the garage is still active; the city flight must load within
        // the following RunUntil budget.
        EngineHost.RunSeconds(4.5f);
        Assert.Equal(LevelId.Garage.ToString(), SceneManager.GetActiveScene().name);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.CityFly.ToString(), 100));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AnAdsFriendIsChosenOnlyAfterTheRewardedAdOrTheInterstitialHasPlayed(bool rewardedZone)
    {
        // The rewarded case keeps the default mediation data. The other case saves a mediation
        // file that has only an interstitial zone.
        var cycle = LoadGarage(rewardedZone ? null : () => FileManager.Save("MediationData.json",
            "{\"AdTypesData\":[{\"AdType\":\"Interstitial\",\"ZonesData\":[{\"Network\":\"AdMob\",\"ZoneId\":\"admob-interstitial\"}]}]}"));
        var garage = GameScenes.Garage;
        BuildHeli(garage);
        var ads = GameBoot.Container.Resolve<AdvertismentController>();
        var shown = new List<AdType>();
        ads.OnShowed += (id, type) => shown.Add(type);
        var selected = new List<FixiFriendId>();
        garage.Friends.ForEach(f => f.OnSelect += selected.Add);
        // The tap comes a frame before an ad caching pass, so the pass runs while the ad is on screen.
        var passes = 0;
        GameBoot.Container.Resolve<Advertisment.Mediation.MediationAdBehavior>().OnCache += () => passes++;
        // Waits for the first caching pass, then runs until one frame step before the next pass is
        // due.
        Assert.True(EngineHost.RunUntil(() => passes > 0, 300));
        EngineHost.RunSeconds(Advertisment.Mediation.MediationAdBehavior.CacheRepeatTime - EngineHost.FrameStep);

        Assert.True(Tap(garage.Friends[2]));
        // For an ads friend, the tap alone selects nothing.
        Assert.Empty(selected);
        EngineHost.RunFrames(10);
        // Within ten frames exactly one ad plays, of the type the zone setup offers, and only then
        // is Masya selected.
        Assert.Equal(new[] { rewardedZone ? AdType.Rewarded : AdType.Interstitial }, shown);
        Assert.Equal(new[] { FixiFriendId.Masya }, selected);
        Assert.Equal(ActionState.Finished, cycle.GameCycle[GameActionId.ConstructHeli].State);
        EngineHost.RunSeconds(1f);
        // A second later every other friend is fully opaque.
        Assert.All(garage.Friends.Where(f => f != garage.Friends[2]), f => Assert.Equal(1f, f.GetComponentInChildren<SpriteRenderer>().color.a));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ASubscribeFriendOrOneStillRestingOpensTheFullVersionPopup()
    {
        // Simka flew with the heli a minute and a half ago (the wash stamps each friend's last play).
        var lastPlay = Enum.GetValues(typeof(FixiFriendId)).Cast<FixiFriendId>().ToDictionary(id => id, id => new DateTime(2020, 1, 1));
        lastPlay[FixiFriendId.Simka] = DateTime.Now.AddMinutes(-1.5);
        var cycle = LoadGarage(() => PlayerPrefs.SetString("Game.LastPlayDateTimes", JsonConvert.SerializeObject(lastPlay)));
        var garage = GameScenes.Garage;
        var popups = GameBoot.Container.Resolve<PopupManager>();
        BuildHeli(garage);

        // The two taps cover the subscription friend and the friend who is resting; each tap opens
        // the full version popup.
        foreach (var friend in new[] { garage.Friends[4], garage.Friends[1] })
        {
            Assert.True(Tap(friend));
            EngineHost.RunSeconds(1f);
            Assert.Equal(PopupId.FullVersion, popups.LastPopupId);
            popups.ClosePopup();
            EngineHost.RunSeconds(1f);
        }

        // The resting friend's timer starts with 28. That is the rest period minus the minute and
        // a half since the stamp and the seconds spent in the test.
        Assert.StartsWith("28 : ", GameBoot.GetField<TextMeshPro>(garage.Friends[1], "_tmpTimer").text);
        // Nothing was selected: the build action is still started and the preview stays hidden.
        Assert.Equal(ActionState.Started, cycle.GameCycle[GameActionId.ConstructHeli].State);
        Assert.False(garage.Preview.gameObject.activeSelf);
    }

    [Fact]
    public void AfterTheFirstCycleAVipHeliIsOfferedAndWithPushAvailableTheFriendsFollowTheBuild()
    {
        LoadGarage(() => PlayerPrefs.SetInt("CompletedCycleCount", 1));
        var garage = GameScenes.Garage;
        var popups = GameBoot.Container.Resolve<PopupManager>();
        // After one completed cycle, the garage opens with the locked-part popup, which offers a
        // VIP heli.
        Assert.Equal(PopupId.NewHeliBySubscribe, popups.LastPopupId);
        Assert.True(GameBoot.GetField<RewardHeliJson>(popups.GetComponentInChildren<PopupLockedHeliPart>(), "_heliJson").IsVipHelicopter);
        popups.ClosePopup();
        EngineHost.RunSeconds(1f);

        // Once the popup is closed, building and going to the friends opens no popup, and the
        // camera still reaches y 25.
        BuildHeli(garage);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Equal(25f, garage.Camera.transform.position.y, 3);
    }

    [Fact]
    public void LeftIdleForTheConfiguredDelayAGhostPartGlidesFromTheSlotOntoItsNode()
    {
        LoadGarage();
        var garage = GameScenes.Garage;
        var settings = GameBoot.Container.Resolve<GameData>().SettingsData;
        // The ghost is the only HeliPart with no parent, unlike parts held in slots or fitted on
        // the heli.
        Func<HeliPart> ghost = () => UnityEngine.Object.FindObjectsOfType<HeliPart>().FirstOrDefault(p => p.transform.parent == null);
        // The hint's finger is the scene's own copy, hidden until shown; the prefab asset stays as saved.
        Assert.True(Resources.Load<TutorialFinger>("TutorialFinger").gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => ghost() != null, 300));
        // The ghost appears the configured delay after _loadedAt, at most 0.1 s early or 0.2 s
        // late.
        Assert.InRange(Time.time - _loadedAt, settings.DelayBeforeShowTutorial - 0.1f, settings.DelayBeforeShowTutorial + 0.2f);

        var part = ghost();
        // It cannot be pressed and is drawn at 0.4 alpha.
        Assert.False(part.GetComponent<Collider>().enabled);
        Assert.Equal(0.4f, part.GetComponentInChildren<SVGImporter.SVGRenderer>().color.a, 3);
        var node = garage.Heli.GetDetailNode(part.HeliPartId).position;
        // Shortly before 90% of the show time, it is within 0.5 units of its node in x and y. For
        // example, a show time of 2 s gives a wait of 1.7 s.
        EngineHost.RunSeconds(settings.TutorialShowTime * 0.9f - 0.1f);
        Assert.True(Vector3.Distance(new Vector3(node.x, node.y, part.transform.position.z), part.transform.position) < 0.5f);
        // Shortly after that, it is destroyed and the cabin is still empty, so the hint never
        // installs a part.
        EngineHost.RunSeconds(0.2f);
        Assert.True(part == null);
        Assert.Null(garage.Heli.Parts[HeliPartId.Cabine]);
    }

    /// <summary>Saved progress where the heli's part has the given count of palettes, and the last reward as the mini-game stores it.</summary>
    private static void SetReward(string heli, HeliPartId partId, int pallete, int progress)
    {
        // Starts from the shipped heli config. Progress is always set on the named heli's cabin,
        // while partId only goes into the saved last-reward id.
        var helis = JsonConvert.DeserializeObject<List<RewardHeliJson>>(Resources.Load<TextAsset>("Configs/HeliPartsData").text);
        helis.First(h => h.Name == heli).CabineProgress = progress;
        PlayerPrefs.SetString("Game.HeliPartsData", JsonConvert.SerializeObject(helis));
        PlayerPrefs.SetString("LastRewardedHeliName", heli);
        PlayerPrefs.SetString("LastRewardedHeliPartId", JsonConvert.SerializeObject(partId));
        PlayerPrefs.SetInt("LastRewardedHeliPallete", pallete);
        PlayerPrefs.SetInt("RewardHeliExist", 1);
    }

    /// <summary>Drags a part onto each phase's node, moving on with the forward button, then ends the build and waits for the friends.</summary>
    private static void BuildHeli(GarageScene garage)
    {
        foreach (var phase in new[] { HeliPartId.Cabine, HeliPartId.Nose, HeliPartId.Tail })
        {
            // Short-circuits for the first phase, so forward is tapped only before the nose and
            // the tail, and each of those taps must succeed.
            Assert.True(phase == HeliPartId.Cabine || Tap(garage.Next));
            EngineHost.RunSeconds(1.5f);
            Drag(garage.Slots[0].GetCurrentHeliPart, garage.Heli.GetDetailNode(phase).position);
            EngineHost.RunSeconds(1.5f);
        }

        Assert.True(Tap(garage.GotoFriend));
        // Long enough for the roof, chassis and camera move; the first test sees the camera settle
        // after 3 plus 10 seconds.
        EngineHost.RunSeconds(13f);
    }

    private static CycleController LoadGarage(Action afterReset = null)
    {
        var container = GameBoot.Boot(afterReset);
        Assert.True(GameBoot.PlayLogo(30));
        var cycle = container.Resolve<CycleController>();
        // Starts the next action in the cycle; the following line requires that it loads the
        // garage.
        cycle.PlayNextAction();
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == LevelId.Garage.ToString(), 600));
        // Recorded before the three-second wait, so the idle hint test measures from the moment
        // the scene loads.
        _loadedAt = Time.time;
        EngineHost.RunSeconds(3);
        return cycle;
    }

    /// <summary>A finger down at a screen point: the nearest pressable item under it is pressed.</summary>
    private static tk2dUIItem PressAt(Vector2 screen)
    {
        // Off-screen points press nothing, so tapping a target outside the view returns false.
        if (!OnScreen(screen))
        {
            return null;
        }

        Input.SetMousePosition(screen);
        // Colliders without a tk2dUIItem are skipped, and the nearest one that has an item is
        // pressed.
        var item = Physics.RaycastAll(GameScenes.Garage.Camera.ScreenPointToRay(screen))
            .OrderBy(h => h.distance).Select(h => h.collider.GetComponent<tk2dUIItem>())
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
        // A tap counts only when the pressed item's object is the target's own object, so a press
        // caught by something in front counts as a miss.
        return item != null && item.gameObject == target.gameObject;
    }

    private static bool OnScreen(Vector2 screen)
    {
        // Points on the screen edges count as on screen.
        return screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height;
    }

    private static void Drag(Component part, Vector3 to)
    {
        var item = PressAt(GameScenes.Garage.ToScreen(part.transform.position));
        Assert.Same(part.gameObject, item.gameObject);
        Vector2 target = GameScenes.Garage.ToScreen(to);
        Input.SetMousePosition(target);
        item.SimulateMove(target);
        // Ten frames of movement before the release; callers then wait for the part to snap into
        // place or return.
        EngineHost.RunFrames(10);
        item.SimulateRelease();
    }
}
