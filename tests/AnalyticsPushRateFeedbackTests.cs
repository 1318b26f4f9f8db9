/*
 * Boots the game through GameBoot, advances simulated time with EngineHost, and checks what fake
 * platform services record. Those services are AppMetrica's activation and reported events,
 * NotificationManager's scheduled pushes, EngineHost's opened URLs and the current MNPopup system
 * dialog. The analytics tests depend on the stored user age, because activation happens only above
 * 12. The rate and feedback tests share the helpers at the bottom: BootToMenu boots a debug build
 * so the cheat panel exists, and OpenRatePopup then reaches the rate popup through that panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using InAppPurchasing;
using Localization;
using TMPro;
using UnityEngine;
using Xunit;

public class AnalyticsPushRateFeedbackTests
{
    [Fact]
    public void WithAnAgeOver12AppMetricaStartsAndTheAppEventsAreReported()
    {
        // Stores age 20 in prefs during boot, so the age check passes and AppMetrica activates
        // once the logo has played.
        GameBoot.Boot(() => PlayerPrefs.SetInt("USER_AGE", 20));
        Assert.True(GameBoot.PlayLogo(20));
        Assert.Equal("YOUR_APPMETRICA_API_KEY", AppMetrica.Activation.ApiKey);
        // The first event of a fresh install is first_launch, and anything reported between it and
        // the menu can only be the periodic 10_SST.
        Assert.Equal("first_launch", Reported()[0]);
        Assert.All(Reported().Skip(1), e => Assert.Equal("10_SST", e));

        // With 1-second frames, 31 × 60 = 1860 seconds pass, and one 10_SST every 10 seconds gives
        // exactly 186 events with nothing else mixed in.
        var atMenu = Reported().Count;
        EngineHost.FrameStep = 1f;
        EngineHost.RunSeconds(31 * 60);
        Assert.Equal(Enumerable.Repeat("10_SST", 186), Reported().Skip(atMenu));

        // Back to 30 frames per second for the ad and tap flow; each rewarded ad gets up to 200
        // frames to load before it is shown.
        EngineHost.FrameStep = 1f / 30f;
        var ads = GameBoot.Container.Resolve<AdvertismentController>();
        for (int i = 0; i < 10; i++)
        {
            Assert.True(EngineHost.RunUntil(() => ads.IsAvailable(Advertisment.AdType.Rewarded), 200));
            ads.Show(Advertisment.AdType.Rewarded, "friend");
            EngineHost.RunFrames(3);
        }

        // The no-ads button of the main menu, bought through the debug build's emulation store.
        Debug.isDebugBuild = true;
        // The emulation store completes the purchase locally, so 1.5 seconds are enough for
        // successful_purchase to be the newest event.
        GameBoot.Container.Resolve<InAppController>().IsEmulationActive = true;
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Store.NoAds));
        EngineHost.RunSeconds(1.5f);
        Assert.Equal("successful_purchase", Reported().Last());

        // The sixth cycle starts from the menu's play button; its actions are played in their own
        // scenes, so here the third cycle's actions are marked played and it ends.
        PlayerPrefs.SetInt("CompletedCycleCount", 5);
        // With 5 completed cycles, pressing play starts the sixth and reports start_6lvl.
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.Play));
        var cycle = GameBoot.Container.Resolve<CycleController>();
        // The count is lowered to 2 before finishing, so marking every action finished and playing
        // on reports finish_3lvl rather than a sixth-level finish.
        PlayerPrefs.SetInt("CompletedCycleCount", 2);
        foreach (var action in cycle.GameCycle.Values) action.State = ActionState.Finished;
        cycle.PlayNextAction();
        // Drops the periodic events and skips first_launch; ten rewarded views produce the
        // view_5_rewards and view_10_rewards milestones.
        Assert.Equal(new[] { "view_5_rewards", "view_10_rewards", "successful_purchase", "start_6lvl", "finish_3lvl" },
            Reported().Where(e => e != "10_SST").Skip(1));

        // The app is closed and started again twice, keeping its saved prefs.
        var runs = new List<List<AppMetricaEvent>>();
        // Launch 0 keeps the run already booted above, while launches 1 and 2 reboot with saved
        // prefs; each run's events are snapshotted separately.
        for (var launch = 0; launch < 3; launch++)
        {
            if (launch > 0)
            {
                GameBoot.Boot(keepPrefs: true);
                Assert.True(GameBoot.PlayLogo(20));
            }

            Assert.Empty(EngineHost.Exceptions);
            runs.Add(AppMetrica.ReportedEvents.ToList());
        }

        // first_launch must appear once across the three concatenated snapshots, so each boot's
        // list holds only its own events and the launch flag survives in prefs.
        var names = runs.SelectMany(r => r.Select(e => e.Name)).ToList();
        // The lifetime milestones are picked out by their leading letter; 15 and 30 minutes must
        // each show up once, in that order, over all launches.
        Assert.Equal(new[] { "lifetime_15min", "lifetime_30min" }, names.Where(e => e.StartsWith("l")).ToArray());
        Assert.Single(names, "first_launch");
        // An event counts only if it was reported while AppMetrica was activated.
        Assert.All(runs.SelectMany(r => r), e => Assert.True(e.Activated));
    }

    [Fact]
    public void WithAnAgeOf12OrUnderNothingIsSent()
    {
        GameBoot.Boot();
        // Age 12 counts as under age, so even 30 seconds, long enough for several 10_SST events,
        // leave AppMetrica unactivated and silent.
        Assert.True(GameBoot.PlayLogo(12));
        EngineHost.RunSeconds(30);
        Assert.Null(AppMetrica.Activation);
        Assert.Empty(AppMetrica.ReportedEvents);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WithNoStoredAgeAppMetricaWaitsForTheAgeTheUserGives()
    {
        GameBoot.Boot();
        // Eleven seconds would already produce a 10_SST if analytics were running; with no stored
        // age it must still wait.
        EngineHost.RunSeconds(11);
        Assert.Null(AppMetrica.Activation);
        Assert.Empty(AppMetrica.ReportedEvents);

        // The user types the age in the logo's age window.
        Assert.True(EngineHost.RunUntil(() =>
        {
            // The answer is retried every frame because the age window may not be up yet; the loop
            // stops once activation happens, within 300 frames.
            GameBoot.Logo.Answer(30);
            return AppMetrica.Activation != null;
        }, 300));
        EngineHost.RunSeconds(11);
        // In this path only a single 10_SST follows activation, and no first_launch is reported.
        Assert.Equal(new[] { "10_SST" }, Reported());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PausingTheAppSchedulesTheRemindersAtTheirDaysAndResumingCancelsThem()
    {
        GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        var localization = GameBoot.Container.Resolve<ILocalizationController>();

        var pausedAt = DateTime.Now;
        EngineHost.SetApplicationPause(true);

        var scheduled = NotificationManager.Scheduled;
        var days = new[] { 1, 3, 7, 14, 21 };
        // Each push's fire time minus the pause moment, rounded to whole days, must give 1, 3, 7,
        // 14 and 21 in schedule order.
        Assert.Equal(days, scheduled.Select(n => (int)Math.Round((n.FireTime - pausedAt).TotalDays)));
        for (int i = 0; i < days.Length; i++)
        {
            Assert.Equal(localization.GetText("Common.AppName"), scheduled[i].Title);
            // Day numbers are zero-padded to two digits, so day 1 uses Service.Push.Day01_var1 or
            // _var2, and day 14 uses Day14_var1 or _var2.
            var key = $"Service.Push.Day{days[i]:00}_var";
            Assert.Contains(scheduled[i].Message, new[] { localization.GetText(key + 1), localization.GetText(key + 2) });
            // Guards against a missing localization key silently yielding an empty message.
            Assert.False(string.IsNullOrEmpty(scheduled[i].Message));
        }

        EngineHost.SetApplicationPause(false);
        Assert.Empty(NotificationManager.Scheduled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RateButtonAndPopupRateSendGoodRatingsToTheStoreAndLowOnesToTheFeedbackPage()
    {
        var popupManager = BootToMenu();
        var rateController = GameBoot.Container.Resolve<RateController>();
        var storePage = "https://play.google.com/store/apps/details?id=" + Application.identifier;

        // The settings Rate button opens the store page and then switches voting off.
        Assert.True(rateController.IsVotingAvailable.Value);
        TestSupport.TapInSettings("Rate");
        Assert.Equal(new[] { storePage }, EngineHost.OpenedUrls);
        Assert.False(rateController.IsVotingAvailable.Value);

        var popup = OpenRatePopup(popupManager);
        // A four-smile rating sends the player to the store page and closes the popup.
        Click(Smile(popup, 4));
        EngineHost.RunSeconds(0.5f);
        Assert.False(popupManager.IsAnyPopupsOpened);
        // Unity's overloaded equality makes a destroyed component compare equal to null.
        Assert.True(popup == null);
        Assert.Equal(new[] { storePage, storePage }, EngineHost.OpenedUrls);

        popup = OpenRatePopup(popupManager);
        // A three-smile rating stays in the popup and swaps the rate page for the feedback page,
        // opening no URL, so the count stays 2.
        Click(Smile(popup, 3));
        EngineHost.RunSeconds(0.5f);
        Assert.False(GameBoot.GetField<GameObject>(popup, "_pageRate").activeSelf);
        Assert.True(GameBoot.GetField<GameObject>(popup, "_pageFeedBack").activeSelf);
        Assert.True(popupManager.IsAnyPopupsOpened);
        Assert.Equal(2, EngineHost.OpenedUrls.Count);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PopupRateCloseButtonAsksThroughTheSystemDialogAndYesCloses()
    {
        var popupManager = BootToMenu();
        var popup = OpenRatePopup(popupManager);

        // The close button asks through a system dialog; No leaves the popup open, and Yes closes
        // it without opening anything.
        Click(popup.transform.Find("CloseButton"));
        Assert.Equal("Close without rating the game?", MNPopup.Current.Message);
        MNPopup.Current.Pick("No");
        EngineHost.RunSeconds(0.5f);
        Assert.True(popupManager.IsAnyPopupsOpened);

        Click(popup.transform.Find("CloseButton"));
        MNPopup.Current.Pick("Yes");
        EngineHost.RunSeconds(0.5f);
        Assert.False(popupManager.IsAnyPopupsOpened);
        Assert.Empty(EngineHost.OpenedUrls);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FeedbackButtonsOnlineOpenASupportMailFromFeedbackController()
    {
        var popupManager = BootToMenu();
        var feedback = GameBoot.Container.Resolve<FeedbackController>();

        TestSupport.TapInSettings("Feedback");
        var subject = feedback.GetFeedbackSubject();
        // The subject embeds the build version from BuildVersionHolder, and the body names the
        // platform.
        Assert.Equal("Helicopter Workshop feedback, v1.0 (" + BuildVersionHolder.GetVersion() + ")", subject);
        Assert.Contains("Platform: Android", feedback.GetFeedbackBody());
        Assert.Equal(new[] { Mail(subject, feedback.GetFeedbackBody()) }, EngineHost.OpenedUrls);

        var popup = OpenRatePopup(popupManager);
        // A two-smile rating leads to the feedback page, whose letter text becomes the mail body
        // in place of the device report.
        Click(Smile(popup, 2));
        popup.GetComponentsInChildren<TextMeshPro>().Single(t => t.name == "Letter").text = "The rotor & tail\nfall off";
        Click(popup.GetComponentInChildren<FeedBackButton>());
        EngineHost.RunSeconds(0.5f);
        // Through Mail, the ampersand and newline of the letter arrive escaped as %26 and %0A.
        Assert.Equal(Mail(subject, "The rotor & tail\nfall off"), EngineHost.OpenedUrls.Last());
        Assert.False(popupManager.IsAnyPopupsOpened);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FeedbackButtonsOfflineShowTheLostInternetMessageOrTheCustomPopup()
    {
        var popupManager = BootToMenu();
        // Offline, the settings Feedback button shows the lost-internet system dialog instead of
        // opening mail.
        Application.internetReachability = NetworkReachability.NotReachable;

        TestSupport.TapInSettings("Feedback");
        Assert.Equal("The page needs an internet connection. Connect and try again.", MNPopup.Current.Message);
        MNPopup.Current.Pick("OK");

        // No scene of the game holds this variant: it is placed on the menu with the popup it shows.
        var customObject = new GameObject("CustomPopupFeedbackButton");
        // The object stays inactive until its field is set and injection is done, because Unity
        // runs a component's Awake and OnEnable only when its object becomes active.
        customObject.SetActive(false);
        customObject.transform.SetParent(GameScenes.MainMenu.Controller.transform.parent, false);
        var customButton = customObject.AddComponent<CustomPopupFeedbackButton>();
        GameBoot.SetField(customButton, "_customLostInternetPopupId", PopupId.Rate);
        GameBoot.Scene.Container.InjectGameObject(customObject);
        customObject.SetActive(true);

        // With a custom lost-internet popup id set, going offline opens that popup, here Rate, and
        // no system dialog appears.
        Assert.True(GameBoot.Tap(customButton));
        EngineHost.RunSeconds(0.5f);
        Assert.Null(MNPopup.Current);
        Assert.Equal(PopupId.Rate, popupManager.LastPopupId);
        Assert.True(popupManager.IsAnyPopupsOpened);
        Assert.Empty(EngineHost.OpenedUrls);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ------------------------------------------------------------ helpers

    private static List<string> Reported() => AppMetrica.ReportedEvents.Select(e => e.Name).ToList();

    /// <summary>
    /// Both parts go through Uri.EscapeDataString, so spaces, parentheses and line breaks survive
    /// the mailto query.
    /// </summary>
    private static string Mail(string subject, string body) =>
        $"mailto:support@studio.example?subject={Uri.EscapeDataString(subject)}&body={Uri.EscapeDataString(body)}";

    /// <summary>A debug build (its cheat panel opens any popup) booted to the main menu.</summary>
    private static PopupManager BootToMenu()
    {
        // The debug flag is set during boot so that the cheat panel is created.
        TestSupport.BootToMenu(() => Debug.isDebugBuild = true);
        return GameBoot.Container.Resolve<PopupManager>();
    }

    /// <summary>The rate popup, opened from the cheat panel's popup list as a tester reaches it.</summary>
    private static PopupRate OpenRatePopup(PopupManager popupManager)
    {
        // GUI.QueuePress presses an immediate-mode button by its label; a second is allowed for
        // the panel and then for the popup to appear.
        GUI.QueuePress("Open\npopup");
        EngineHost.RunSeconds(1f);
        GUI.QueuePress(nameof(PopupId.Rate));
        EngineHost.RunSeconds(1f);
        return popupManager.GetComponentInChildren<PopupRate>();
    }

    private static PopupRateSmile Smile(PopupRate popup, int power) =>
        popup.GetComponentsInChildren<PopupRateSmile>().Single(s => GameBoot.GetField<int>(s, "_power") == power);

    /// <summary>
    /// Fails the test at once if the tap is not delivered to the component.
    /// </summary>
    private static void Click(Component button) => Assert.True(GameBoot.Tap(button));
}
