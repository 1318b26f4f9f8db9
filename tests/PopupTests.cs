/*
 * Drives the booted game through EngineHost, moving simulated time forward with RunSeconds and
 * RunFrames, and checks the PopupManager resolved from GameBoot.Container. The tests cover
 * opening, stacking, closing and cascade-closing popups, and clearing them on a level load. They
 * also check the popup camera, tk2d input and music volume that follow the open popups, the
 * credits scroll in settings, link buttons under changing internet reachability, and a numeric
 * parental gate bound into the menu scene. Each test ends by asserting that EngineHost recorded no
 * exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Localization;
using Logo.DefaultScreens;
using ParentalControl;
using SoundsFramework;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PopupTests
{
    [Fact]
    public void PopupsOpenStackCloseCascadeAndClearOnLevelLoad()
    {
        var popups = BootToMenu();
        var shown = new List<PopupId>();
        // Adding the list's Add as a handler records each shown PopupId in show order, which the
        // check after the second popup compares against.
        popups.OnPopupShow += shown.Add;
        // The tracks outlast the test, so the one playing is the one ducked.
        new[] { "bgMusic1", "bgMusic2", "bgMusic3", "bgMusic4" }.ToList().ForEach(m => GameBoot.Container.Resolve<SoundManager>().GetClip(m).length = 100);
        // One second lets the menu music start, so exactly one pool object carries the music tag
        // and its private source can be read for the volume checks.
        EngineHost.RunSeconds(1f);
        var music = GameBoot.GetField<AudioSource>(Object.FindObjectsOfType<SoundItemPoolObject>().Single(s => s.SoundTag == SoundManager.MusicTag), "_audioSource");

        // This cast id is expected to open nothing: after half a second no popup is open and the
        // popup camera stays off.
        popups.ShowPopup((PopupId)15478);
        EngineHost.RunSeconds(0.5f);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.False(popups.PopupCamera.CameraEnabled);

        // Opening Push turns the camera and its block collider on at once and disables tk2d input;
        // input returns by 0.3 s, and the music is ducked to half volume.
        popups.ShowPopup(PopupId.Push);
        Assert.True(popups.IsAnyPopupsOpened);
        Assert.True(popups.PopupCamera.CameraEnabled);
        Assert.True(popups.PopupCamera.BlockColliderEnabled);
        Assert.False(tk2dUIManager.Instance.InputEnabled);
        EngineHost.RunSeconds(0.3f);
        Assert.True(tk2dUIManager.Instance.InputEnabled);
        Assert.Equal(0.5f, music.volume, 3);

        // A second popup stacks over the first: both screens stay in the hierarchy in open order,
        // the lower one is deactivated, and the camera's backdrop sprite reaches alpha 0.7.
        popups.ShowPopup(PopupId.Settings);
        EngineHost.RunSeconds(0.7f);
        var screens = popups.GetComponentsInChildren<AbstractPopupScreen>(true);
        Assert.Equal(new[] { PopupId.Push, PopupId.Settings }, screens.Select(s => s.PopupData.PopupId));
        Assert.False(screens[0].gameObject.activeSelf);
        Assert.Equal(0.7f, popups.PopupCamera.GetComponentInChildren<SpriteRenderer>(true).color.a, 3);
        Assert.Equal(new[] { PopupId.Push, PopupId.Settings }, shown);

        // Closing the top popup makes Push the last popup again, reactivated and shown.
        Assert.True(GameBoot.Tap(CloseButton(screens[1])));
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(PopupId.Push, popups.LastPopupId);
        Assert.True(screens[0].gameObject.activeSelf && screens[0].IsShown);

        popups.ShowPopup(PopupId.Settings);
        EngineHost.RunSeconds(0.7f);
        // Settings opens Languages through its own button, so three popups are stacked when the
        // single cascade-close button is tapped.
        Assert.True(GameBoot.Tap(popups.GetComponentInChildren<PopupSettings>().transform.Find("Panel/Languages").GetComponent<PopupOpenButton>()));
        EngineHost.RunSeconds(0.7f);
        Assert.True(GameBoot.Tap(popups.GetComponentsInChildren<ButtonCascadeClosePopup>().Single()));
        EngineHost.RunSeconds(0.5f);
        // The cascade leaves no screen objects at all, turns the camera off and restores full
        // music volume.
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Empty(popups.GetComponentsInChildren<AbstractPopupScreen>(true));
        Assert.False(popups.PopupCamera.CameraEnabled);
        Assert.Equal(1f, music.volume, 3);

        popups.ShowPopup(PopupId.Push);
        EngineHost.RunSeconds(0.3f);
        // A level load with a popup still open must clear it; two frames are enough for the scene
        // to switch to Level1.
        GameBoot.Container.Resolve<LevelChanger>().StartLoadLevel(LevelId.Level1, false);
        EngineHost.RunFrames(2);
        Assert.Equal(LevelId.Level1.ToString(), SceneManager.GetActiveScene().name);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Empty(popups.GetComponentsInChildren<AbstractPopupScreen>(true));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MusicPlaysAndTheSettingsFromTheMenuScrollTheCreditsAndClose()
    {
        var popups = BootToMenu();
        var sounds = GameBoot.Container.Resolve<SoundManager>();
        var localization = GameBoot.Container.Resolve<ILocalizationController>();
        EngineHost.RunSeconds(1f);
        Assert.True(sounds.IsPlayedTag(SoundManager.MusicTag));

        // OpenSettings returns the settings panel, already at full scale with an opaque background
        // pattern.
        var panel = TestSupport.OpenSettings();
        var settings = popups.GetComponentInChildren<PopupSettings>();
        Assert.Equal(1f, GameBoot.GetField<SpriteRenderer>(settings, "_bgPattern").color.a, 3);
        Assert.Equal(Vector3.one, panel.localScale);
        var texts = GameBoot.GetField<List<TextMeshPro>>(settings, "_textes");
        var end = GameBoot.GetField<Transform>(settings, "_authorsEnd");
        Assert.Equal(localization.GetText("Common.AppName"), texts[0].text);
        Assert.StartsWith("v", texts[1].text);
        // The credits texts stack downward with a 0.3 gap each; with a first text height of 2, the
        // second sits at -2.3, and the end marker sits below both plus 0.6.
        Assert.Equal(-(texts[0].renderedHeight + 0.3f), texts[1].transform.localPosition.y, 3);
        Assert.Equal(-(texts[0].renderedHeight + texts[1].renderedHeight + 0.6f), end.localPosition.y, 3);
        // After 22.5 s of scrolling, the credits end marker has reached the anchored end's world
        // height.
        EngineHost.RunSeconds(22.5f);
        Assert.Equal(GameBoot.GetField<Transform>(settings, "_anchoredEnd").position.y, end.position.y, 3);

        Assert.True(GameBoot.Tap(CloseButton(settings)));
        EngineHost.RunSeconds(0.15f);
        // The close animation has shrunk the panel to zero width by 0.15 s.
        Assert.Equal(0f, panel.localScale.x, 3);
        EngineHost.RunSeconds(0.5f);
        // Uses == rather than Assert.Null, because Unity's overloaded equality reports a destroyed
        // component as null.
        Assert.True(settings == null);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LinksOfTheTermsWindowAndTheSettingsOpenTheirPagesThroughTheInternetCheck()
    {
        GameBoot.Boot();
        var logo = GameBoot.Logo;
        // Answers the logo's prompt every frame, for up to 600 frames, until the terms window is
        // active.
        Assert.True(EngineHost.RunUntil(() =>
        {
            logo.Answer(30);
            return GameBoot.GetWindow(logo.TermsWindow).activeInHierarchy;
        }, 600));
        var label = logo.TermsLink.GetComponent<TextMeshPro>();
        label.color = Color.white;
        // A tapped link turns black and returns to white after 0.3 s, and its URL is recorded as
        // opened.
        Assert.True(GameBoot.Tap(logo.TermsLink));
        Assert.Equal(Color.black, label.color);
        EngineHost.RunSeconds(0.3f);
        Assert.Equal(Color.white, label.color);
        Assert.Equal(new[] { GameScenes.TermsUrl }, EngineHost.OpenedUrls);

        Application.internetReachability = NetworkReachability.NotReachable;
        // With no network, the privacy link raises an MNPopup instead; picking its only action
        // dismisses it, and the final URL list shows nothing was opened.
        Assert.True(GameBoot.Tap(logo.PrivacyLink));
        MNPopup.Current.Pick(MNPopup.Current.ActionLabels.Single());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.True(GameBoot.PlayLogo(30));
        var popups = GameBoot.Container.Resolve<PopupManager>();
        var panel = TestSupport.OpenSettings();
        Assert.True(GameBoot.Tap(panel.Find("Privacy").GetComponent<OpenUrlButton>()));
        Assert.True(GameBoot.Tap(panel.Find("Publisher").GetComponent<PublisherButton>()));
        Assert.Equal(new[] { GameScenes.TermsUrl, GameScenes.PrivacyUrl, ServicesIds.PublisherURL }, EngineHost.OpenedUrls);

        Application.internetReachability = NetworkReachability.NotReachable;
        // While unreachable, the settings Privacy button still opens its page with no dialog,
        // whereas Publisher raises an MNPopup and opens nothing.
        Assert.True(GameBoot.Tap(panel.Find("Privacy").GetComponent<OpenUrlButton>()));
        Assert.Null(MNPopup.Current);
        Assert.True(GameBoot.Tap(panel.Find("Publisher").GetComponent<PublisherButton>()));
        Assert.NotNull(MNPopup.Current);
        Assert.Equal(new[] { GameScenes.TermsUrl, GameScenes.PrivacyUrl, ServicesIds.PublisherURL, GameScenes.PrivacyUrl }, EngineHost.OpenedUrls);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WithTheNumericGateBoundALinkAsksThreeDigitsEachTimeAndOpensAfterTheRightOnes()
    {
        GameBoot.Boot();
        // The app binds no gate; a scene that binds the game's numeric one has its links ask it.
        var buildMenu = GameBoot.SceneBuilders[LevelId.MainMenu.ToString()];
        // Wraps the stored MainMenu builder so the scene also installs the numeric gate after its
        // normal content.
        GameBoot.SceneBuilders[LevelId.MainMenu.ToString()] = root =>
        {
            buildMenu(root);
            GameBoot.Add<DelegateInstaller>("ParentalControlInstaller", root).Bindings = c => ParentalControlInstaller<NumericParentalControl>.Install(c);
        };
        Assert.True(GameBoot.PlayLogo(30));
        var popups = GameBoot.Container.Resolve<PopupManager>();
        var localization = GameBoot.Container.Resolve<ILocalizationController>();
        // Maps each localized digit word back to its digit, so the question label can be parsed
        // into numbers.
        var digits = Enumerable.Range(0, 10).ToDictionary(d => localization.GetText($"Popup.ParentalControl.{d}"), d => d);
        var privacy = TestSupport.OpenSettings().Find("Privacy").GetComponent<OpenUrlButton>();

        for (var use = 1; use <= 2; use++)
        {
            Assert.True(GameBoot.Tap(privacy));
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(PopupId.PopupParentControlAge, popups.LastPopupId);
            var gate = popups.GetComponentInChildren<ParentalControlQuestionLabel>().transform.parent;
            var label = gate.Find("Question").GetComponent<TextMeshPro>();
            var go = gate.Find("Go").GetComponent<ParentalControlTransitionButton>();
            // The question lists its words joined by ", "; the gate's child buttons are named by
            // digit.
            List<int> Asked() => label.text.Split(", ").Select(w => digits[w]).ToList();
            void Pick(int digit) => Assert.True(GameBoot.Tap(gate.Find(digit.ToString()).GetComponent<NumericParentalControlButton>()));
            Assert.Equal(3, Asked().Distinct().Count());
            Assert.False(go.transform.Find("Unlocked").gameObject.activeSelf);
            if (use == 1)
            {
                var asked = Asked();
                // A first pick of a digit that was not asked, followed by the two correct ones,
                // must keep Go locked, open nothing and draw a new question.
                Pick(Enumerable.Range(0, 10).First(d => !asked.Contains(d)));
                Pick(asked[1]);
                Pick(asked[2]);
                Assert.False(go.transform.Find("Unlocked").gameObject.activeSelf);
                Assert.Empty(EngineHost.OpenedUrls);
                Assert.NotEqual(asked, Asked());
            }

            // Picking the asked digits in order unlocks Go; opening the page returns to Settings,
            // and the URL count grows by one per use.
            Asked().ForEach(Pick);
            Assert.True(go.transform.Find("Unlocked").gameObject.activeSelf);
            Assert.True(GameBoot.Tap(go));
            EngineHost.RunSeconds(0.7f);
            Assert.Equal(Enumerable.Repeat(GameScenes.PrivacyUrl, use), EngineHost.OpenedUrls);
            Assert.Equal(PopupId.Settings, popups.LastPopupId);
        }

        Assert.Empty(EngineHost.Exceptions);
    }

    // ------------------------------------------------------------ helpers

    /// <summary>The start, played to the main menu; its popup manager.</summary>
    private static PopupManager BootToMenu()
    {
        TestSupport.BootToMenu();
        return GameBoot.Container.Resolve<PopupManager>();
    }

    /// <summary>
    /// Finds the popup's child named CloseButton as a Transform, which GameBoot.Tap accepts as a
    /// Component.
    /// </summary>
    private static Component CloseButton(AbstractPopupScreen popup) => popup.transform.Find("CloseButton");
}
