using System.Collections.Generic;
using System.Linq;
using Common.ContentService;
using Common.UniversalSprites;
using InAppPurchasing;
using Localization;
using Logo.DefaultScreens;
using ParentalControl;
using SoundsFramework;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

public class PopupTests
{
    [Fact]
    public void PopupsOpenStackCloseCascadeAndClearOnLevelLoad()
    {
        var project = Boot();
        WindowPopup(PopupId.Push);
        var full = FullPopup<PopupScreenFullscreen>(PopupId.FullVersion);
        AddButton<PopupCloseButton>(full.gameObject);
        AddButton<ButtonCascadeClosePopup>(full.gameObject);
        var openPush = SceneButton<PopupOpenButton>("OpenPush", b => GameBoot.SetField(b, "_popupId", PopupId.Push));
        var openFull = SceneButton<PopupOpenButton>("OpenFull", b => GameBoot.SetField(b, "_popupId", PopupId.FullVersion));
        var openNone = SceneButton<PopupOpenButton>("OpenNone", b => GameBoot.SetField(b, "_popupId", (PopupId)15478));
        RunScene(null, null, openPush, openFull, openNone);
        var popups = project.Resolve<PopupManager>();
        var shown = new List<PopupId>();
        popups.OnPopupShow += shown.Add;
        var music = PlayMusic(project);

        Click(openNone);
        EngineHost.RunSeconds(0.5f);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.False(popups.PopupCamera.CameraEnabled);

        Click(openPush);
        Assert.True(popups.IsAnyPopupsOpened);
        Assert.True(popups.PopupCamera.CameraEnabled);
        Assert.True(popups.PopupCamera.BlockColliderEnabled);
        Assert.False(tk2dUIManager.Instance.InputEnabled);
        EngineHost.RunSeconds(0.3f);
        Assert.True(tk2dUIManager.Instance.InputEnabled);
        Assert.Equal(0.5f, music.volume, 3);

        Click(openFull);
        EngineHost.RunSeconds(0.7f);
        var screens = popups.GetComponentsInChildren<AbstractPopupScreen>(true);
        Assert.Equal(new[] { PopupId.Push, PopupId.FullVersion }, screens.Select(s => s.PopupData.PopupId));
        Assert.False(screens[0].gameObject.activeSelf);
        Assert.Equal(0.7f, DummyAlpha(popups), 3);
        Assert.Equal(new[] { PopupId.Push, PopupId.FullVersion }, shown);

        Click(screens[1].GetComponentsInChildren<PopupCloseButton>().Single());
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(PopupId.Push, popups.LastPopupId);
        Assert.True(screens[0].gameObject.activeSelf && screens[0].IsShown);

        Click(openFull);
        EngineHost.RunSeconds(0.7f);
        Click(popups.GetComponentsInChildren<ButtonCascadeClosePopup>().Single());
        EngineHost.RunSeconds(0.5f);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Empty(popups.GetComponentsInChildren<AbstractPopupScreen>(true));
        Assert.False(popups.PopupCamera.CameraEnabled);
        Assert.Equal(1f, music.volume, 3);

        Click(openPush);
        EngineHost.RunSeconds(0.3f);
        project.Resolve<LevelChanger>().StartLoadLevel(LevelId.MainMenu, false);
        EngineHost.RunFrames(2);
        Assert.Equal(LevelId.MainMenu.ToString(), SceneManager.GetActiveScene().name);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Empty(popups.GetComponentsInChildren<AbstractPopupScreen>(true));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SettingsAndLanguagesPopupsAnimateInAndOutAndSettingsScrollsItsCredits()
    {
        Boot();
        var settings = FullPopup<PopupSettings>(PopupId.Settings);
        var pattern = TestSupport.AddChild(settings.gameObject, "Pattern").AddComponent<SpriteRenderer>();
        GameBoot.SetField(settings, "_bgPattern", pattern);
        var authors = TestSupport.AddChild(settings.gameObject, "Authors").transform;
        var texts = new[] { "Code", "Art\nSound" }.Select(t => AddText(authors, t)).ToList();
        var authorsEnd = TestSupport.AddChild(authors.gameObject, "End").transform;
        var anchoredEnd = TestSupport.AddChild(settings.gameObject, "AnchoredEnd").transform;
        anchoredEnd.localPosition = new Vector3(0, -1);
        GameBoot.SetField(settings, "_authorsRoot", authors);
        GameBoot.SetField(settings, "_authorsEnd", authorsEnd);
        GameBoot.SetField(settings, "_anchoredEnd", anchoredEnd);
        GameBoot.SetField(settings, "_textes", texts);
        AddButton<PopupCloseButton>(settings.gameObject);
        var languages = FullPopup<PopupLanguages>(PopupId.Languages);
        GameBoot.SetField(languages, "_bgPattern", TestSupport.AddChild(languages.gameObject, "Pattern").AddComponent<SpriteRenderer>());
        AddButton<PopupCloseButton>(languages.gameObject);
        var openSettings = SceneButton<PopupOpenButton>("Settings", b => GameBoot.SetField(b, "_popupId", PopupId.Settings));
        var openLanguages = SceneButton<PopupOpenButton>("Languages", b => GameBoot.SetField(b, "_popupId", PopupId.Languages));
        RunScene(null, null, openSettings, openLanguages);
        var popups = ProjectContext.Instance.Container.Resolve<PopupManager>();

        foreach (var open in new[] { openSettings, openLanguages })
        {
            Click(open);
            EngineHost.RunSeconds(0.5f);
            var screen = popups.GetComponentsInChildren<PopupScreenFullscreen>().Single();
            Assert.Equal(1f, screen.transform.Find("Pattern").GetComponent<SpriteRenderer>().color.a, 3);
            Assert.Equal(Vector3.one, screen.transform.Find("Element").localScale);
            if (open == openSettings)
            {
                var shownTexts = screen.GetComponentsInChildren<TextMeshPro>();
                var end = screen.transform.Find("Authors/End");
                Assert.Equal(-(shownTexts[0].renderedHeight + 0.3f), shownTexts[1].transform.localPosition.y, 3);
                Assert.Equal(-(shownTexts[0].renderedHeight + shownTexts[1].renderedHeight + 0.6f), end.localPosition.y, 3);
                EngineHost.RunSeconds(22.5f);
                Assert.Equal(screen.transform.Find("AnchoredEnd").position.y, end.position.y, 3);
            }

            Click(screen.GetComponentInChildren<PopupCloseButton>());
            EngineHost.RunSeconds(0.15f);
            Assert.Equal(0f, screen.transform.Find("Element").localScale.x, 3);
            EngineHost.RunSeconds(0.5f);
            Assert.True(screen == null);
            Assert.False(popups.IsAnyPopupsOpened);
        }

        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EscapeClosesTheTopPopupElsePressesBackElseCloseAppAndWaitsOutTheLoadScreen()
    {
        var project = Boot();
        WindowPopup(PopupId.Push);
        var pressed = new List<string>();
        var back = PressRecorder("Back", pressed);
        RunScene(back, PressRecorder("CloseApp", pressed));
        EngineHost.RegisterScene(LevelId.MainMenu.ToString(), () => RunScene(null, PressRecorder("MainMenuCloseApp", pressed)));
        var popups = project.Resolve<PopupManager>();
        popups.ShowPopup(PopupId.Push);
        EngineHost.RunSeconds(0.3f);

        Input.PressKey(KeyCode.Escape);
        EngineHost.RunSeconds(0.5f);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Empty(pressed);

        Input.PressKey(KeyCode.Escape);
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { "Back" }, pressed);

        project.Resolve<LevelChanger>().StartLoadLevel(LevelId.MainMenu, true);
        Input.PressKey(KeyCode.Escape);
        EngineHost.RunFrames(2);
        Assert.True(project.Resolve<LoadscreenManager>().IsLoadScreenShowed);
        Assert.Equal(LevelId.Logo.ToString(), SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "Back" }, pressed);

        EngineHost.RunSeconds(0.5f);
        Input.PressKey(KeyCode.Escape);
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { "Back", "MainMenuCloseApp" }, pressed);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LinkButtonsOpenTheirUrlThroughTheInternetCheckAndTheBoundParentalControl()
    {
        Boot();
        var site = SceneButton<OpenUrlButton>("Site", b => GameBoot.SetField(b, "_url", "https://site.example/"));
        var publisher = SceneButton<PublisherButton>("Publisher");
        var terms = SceneButton<ButtonOpenTMPurl>("Terms", b =>
        {
            GameBoot.SetField(b, "_url", "https://terms.example/");
            GameBoot.SetField(b, "_tmp", AddText(b.transform, "Terms"));
        });
        RunScene(null, null, site, publisher, terms);
        var label = terms.GetComponentInChildren<TextMeshPro>();
        label.color = Color.white;

        Click(site);
        Click(publisher);
        Click(terms);
        Assert.Equal(Color.black, label.color);
        EngineHost.RunSeconds(0.3f);
        Assert.Equal(Color.white, label.color);
        Assert.Equal(new[] { "https://site.example/", ServicesIds.PublucherURL, "https://terms.example/" }, EngineHost.OpenedUrls);

        Application.internetReachability = NetworkReachability.NotReachable;
        Click(site);
        Assert.Null(MNPopup.Current);
        Click(publisher);
        MNPopup.Current.Pick(MNPopup.Current.ActionLabels.Single());
        Click(terms);
        Assert.NotNull(MNPopup.Current);
        Assert.Equal(new[] { "https://site.example/", ServicesIds.PublucherURL, "https://terms.example/", "https://site.example/" }, EngineHost.OpenedUrls);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NumericParentalControlAsksThreeDigitsAndRunsTheStoredTransitionAfterTheRightOnes()
    {
        var project = Boot(numericParentalControl: true);
        var gate = WindowPopup(PopupId.PopupParentControlAge);
        var question = TestSupport.AddChild(gate.gameObject, "Question").AddComponent<ParentalControlQuestionLabel>();
        GameBoot.SetField(question, "_label", AddText(question.transform, ""));
        for (var digit = 0; digit < 10; digit++)
        {
            var key = AddButton<NumericParentalControlButton>(gate.gameObject);
            key.name = digit.ToString();
            GameBoot.SetField(key, "_number", digit);
            GameBoot.SetField(key, "_unpickedObjects", new List<GameObject>());
            GameBoot.SetField(key, "_pickedObjects", new List<GameObject>());
        }
        var go = AddButton<ParentalControlTransitionButton>(gate.gameObject);
        GameBoot.SetField(go, "_unlockedObjects", new List<GameObject> { TestSupport.AddChild(go.gameObject, "Unlocked") });
        GameBoot.SetField(go, "_lockedObjects", new List<GameObject>());
        var site = SceneButton<OpenUrlButton>("Site", b => GameBoot.SetField(b, "_url", "https://site.example/"));
        RunScene(null, null, site);
        var popups = project.Resolve<PopupManager>();
        var localization = project.Resolve<ILocalizationController>();
        var digits = Enumerable.Range(0, 10).ToDictionary(d => localization.GetText($"Popup.ParentalControl.{d}"), d => d);

        Click(site);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(PopupId.PopupParentControlAge, popups.LastPopupId);
        var screen = popups.GetComponentsInChildren<AbstractPopupScreen>().Single();
        var label = screen.GetComponentInChildren<TextMeshPro>();
        var unlocked = screen.GetComponentInChildren<ParentalControlTransitionButton>().transform.Find("Unlocked").gameObject;
        List<int> Asked() => label.text.Split(", ").Select(w => digits[w]).ToList();
        void Pick(int digit) => Click(screen.GetComponentsInChildren<NumericParentalControlButton>().Single(k => k.name == digit.ToString()));
        Assert.Equal(3, Asked().Distinct().Count());
        Assert.DoesNotContain("Popup.", label.text);
        Assert.False(unlocked.activeSelf);

        var asked = Asked();
        Pick((asked[0] + 1) % 10);
        Pick(asked[1]);
        Pick(asked[2]);
        Assert.False(unlocked.activeSelf);
        Assert.Empty(EngineHost.OpenedUrls);
        Assert.True(screen.GetComponentsInChildren<NumericParentalControlButton>().All(k => k.GetComponent<Collider>().enabled));

        Asked().ForEach(Pick);
        Assert.True(unlocked.activeSelf);
        Click(screen.GetComponentInChildren<ParentalControlTransitionButton>());
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(new[] { "https://site.example/" }, EngineHost.OpenedUrls);
        Assert.False(popups.IsAnyPopupsOpened);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ------------------------------------------------------------ helpers

    /// <summary>The project context joined as GlobalInstaller joins the popup manager and the services popups, links and buttons use.</summary>
    private static DiContainer Boot(bool numericParentalControl = false)
    {
        EngineHost.Reset();
        SceneManager.LoadScene(LevelId.Logo.ToString());
        var soundItem = TestSupport.CreatePrefab<SoundItemPoolObject>("SoundItemPoolObject");
        GameBoot.SetField(soundItem, "_audioSource", soundItem.gameObject.AddComponent<AudioSource>());
        EngineHost.RegisterResource("Sounds/SoundItemPoolObject", soundItem.gameObject);
        var loadscreen = TestSupport.CreatePrefab<LoadscreenManager>("Loadscreen");
        GameBoot.SetField(loadscreen, "_screen", TestSupport.AddChild(loadscreen.gameObject, "Screen"));
        var popupCamera = Prefabs.Create<PopupManager>("PopupCamera").gameObject;
        return DelegateInstaller.CreateProjectContext(c =>
        {
            c.Install<CommonSubmoduleInstaller>();
            c.Install<LocalizationInstaller<GoogleSheetsLocalizationController>>();
            c.Install<InternetConnectionInstaller<InternetConnection>>();
            SoundInstaller.Install(c, false);
            c.Bind<LevelChanger>().AsSingle().NonLazy();
            c.Bind<PopupManager>().FromComponentInNewPrefab(popupCamera).AsSingle();
            c.Bind<LoadscreenManager>().FromComponentInNewPrefab(loadscreen.gameObject).AsSingle();
            if (numericParentalControl)
            {
                // The numeric gate injects the content service, which rests on purchasing.
                InAppPurchasingInstaller.Install(c, TestSupport.CreatePrefab<InAppController>("InAppCamera").gameObject);
                c.Install<ContentServiceInstaller>();
                ParentalControlInstaller<NumericParentalControl>.Install(c);
            }
            else
                c.Bind<IParentalControl>().To<WithoutParentalControl>().AsSingle();
        });
    }

    private static UniversalSprite SpriteOn(GameObject go)
    {
        var sprite = go.AddComponent<SpriteRendererUniversalSprite>();
        GameBoot.SetField(sprite, "_spriteRenderer", go.AddComponent<SpriteRenderer>());
        return sprite;
    }

    private static float DummyAlpha(PopupManager popups) =>
        popups.PopupCamera.GetComponentInChildren<SpriteRenderer>(true).color.a;

    /// <summary>A window popup prefab registered at its config path.</summary>
    private static PopupScreenWindow WindowPopup(PopupId id)
    {
        var popup = TestSupport.CreatePrefab<PopupScreenWindow>(id.ToString());
        GameBoot.SetField(popup, "_settings", new PopupScreenSettings());
        GameBoot.SetField(popup, "_window", TestSupport.AddChild(popup.gameObject, "Window").transform);
        EngineHost.RegisterResource(ConfigPath(id), popup.gameObject);
        return popup;
    }

    /// <summary>A full-screen popup prefab (background and one element) registered at its config path.</summary>
    private static T FullPopup<T>(PopupId id) where T : PopupScreenFullscreen
    {
        var popup = TestSupport.CreatePrefab<T>(id.ToString());
        var settings = new PopupScreenSettings();
        GameBoot.SetField(settings, "_popupType", PopupType.Full);
        GameBoot.SetField(popup, "_settings", settings);
        GameBoot.SetField(popup, "mainBG", SpriteOn(TestSupport.AddChild(popup.gameObject, "Background")));
        GameBoot.SetField(popup, "_elems", new List<Transform> { TestSupport.AddChild(popup.gameObject, "Element").transform });
        EngineHost.RegisterResource(ConfigPath(id), popup.gameObject);
        return popup;
    }

    private static string ConfigPath(PopupId id) =>
        new PopupFactory().GetPopupData(id).ResourcesPath;

    private static T AddButton<T>(GameObject parent) where T : AbstractButton =>
        TestSupport.AddChild(parent, typeof(T).Name).AddComponent<T>();

    /// <summary>A root of the scene, built inactive as the scene context expects.</summary>
    private static T SceneButton<T>(string name, System.Action<T> setup = null) where T : AbstractButton
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var button = go.AddComponent<T>();
        setup?.Invoke(button);
        return button;
    }

    /// <summary>The scene context with the installers every scene has.</summary>
    private static SceneContext RunScene(tk2dUIItem backButton, tk2dUIItem closeAppButton, params Component[] roots)
    {
        var go = new GameObject("SceneContext");
        var context = go.AddComponent<SceneContext>();
        var back = go.AddComponent<BackButtonInstaller>();
        GameBoot.SetField(back, "_backButton", backButton);
        GameBoot.SetField(back, "_closeAppButton", closeAppButton);
        context.Installers.Add(go.AddComponent<CommonPopupInstaller>());
        context.Installers.Add(back);
        context.Run();
        return context;
    }

    private static TextMeshPro AddText(Transform parent, string text)
    {
        var label = TestSupport.AddChild(parent.gameObject, text).AddComponent<TextMeshPro>();
        label.text = text;
        return label;
    }

    private static tk2dUIItem PressRecorder(string name, List<string> pressed)
    {
        var item = new GameObject(name).AddComponent<tk2dUIItem>();
        item.OnClick += () => pressed.Add(name);
        return item;
    }

    private static void Click(Component button) => button.GetComponent<tk2dUIItem>().SimulateClick();

    private static AudioSource PlayMusic(DiContainer project)
    {
        project.Resolve<SoundManager>().PlayMusic("bgMusic1");
        return Object.FindObjectsOfType<SoundItemPoolObject>().Single(s => s.SoundTag == SoundManager.MusicTag).GetComponent<AudioSource>();
    }
}
