using System;
using System.Collections.Generic;
using System.Linq;
using Advertisment.Mediation;
using Advertisment.Mediation.Adapters;
using Advertisment.Mediation.TestSuite;
using InAppPurchasing;
using Logo.DefaultScreens;
using SoundsFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// The host's part: the project context with GlobalInstaller, the assets the services load, and
/// the scenes' objects (which are engine assets in Unity, built here in their plainest form).
/// </summary>
public static class GameBoot
{
    /// <summary>Builders of the scenes' own objects, by scene name; each runs inside a scene context.</summary>
    public static readonly Dictionary<string, Action<Transform>> SceneBuilders = new Dictionary<string, Action<Transform>>();

    public static DiContainer Container { get; private set; }

    /// <summary>The scene context of the scene that loaded last.</summary>
    public static SceneContext Scene { get; private set; }

    public static LogoScene Logo { get; private set; }

    /// <summary>
    /// Resets the engine, registers the assets, creates the project context and loads the logo scene.
    /// With keepPrefs the saved PlayerPrefs stay: the app closed and started again.
    /// </summary>
    public static DiContainer Boot(Action afterReset = null, bool keepPrefs = false)
    {
        EngineHost.Reset(keepPrefs);
        afterReset?.Invoke();
        RegisterAssets();
        SceneBuilders.Clear();
        SceneBuilders[LevelId.Logo.ToString()] = root => Logo = new LogoScene(root);
        GameScenes.RegisterAll();
        foreach (var level in Enum.GetNames(typeof(LevelId)))
        {
            EngineHost.RegisterScene(level, () => BuildScene(level));
        }

        var installerObject = new GameObject("ProjectContext");
        installerObject.SetActive(false);
        var installer = installerObject.AddComponent<GlobalInstaller>();
        SetField(installer, "_loadscreenCameraPrefab", Prefabs.Create<LoadScreenCustomManager>("LoadscreenCamera").gameObject);
        SetField(installer, "_popupCameraPrefab", Prefabs.Create<PopupManager>("PopupCamera").gameObject);
        SetField(installer, "_connectionToStoreScreenPrefab", StoreAndAds.ConnectionToStoreScreen());
        SetField(installer, "_nativeAdsPrefab", StoreAndAds.NativeAds());
        SetField(installer, "_appMetricaPrefab", Prefabs.Create<AppMetrica>("AppMetrica").gameObject);
        Container = ProjectContext.Create(installer).Container;

        SceneManager.LoadScene(LevelId.Logo.ToString());
        return Container;
    }

    /// <summary>
    /// Plays the logo scene as a user would: types the age when it is asked, accepts the terms and
    /// agrees to consent when they show, until the main menu has loaded. Returns whether it did.
    /// </summary>
    public static bool PlayLogo(int age, int maxFrames = 3000)
    {
        return EngineHost.RunUntil(() =>
        {
            Logo?.Answer(age);
            return SceneManager.GetActiveScene().name == LevelId.MainMenu.ToString();
        }, maxFrames);
    }

    /// <summary>Taps an item as a finger would: only when it is on screen, its collider is on and input is enabled.</summary>
    public static bool Tap(Component button)
    {
        var item = button.GetComponent<tk2dUIItem>();
        var collider = button.GetComponent<Collider>();
        if (item == null || !button.gameObject.activeInHierarchy || (collider != null && !collider.enabled)
            || !tk2dUIManager.Instance.InputEnabled)
        {
            return false;
        }

        item.SimulateClick();
        return true;
    }

    /// <summary>A new object under the parent with component T (added once it is parented, so a scene still inactive wakes it later).</summary>
    public static T Add<T>(string name, Transform parent) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent, false);
        return gameObject.AddComponent<T>();
    }

    /// <summary>A logo window's own window object (its serialized _window).</summary>
    public static GameObject GetWindow(AbstractLogoWindow window)
    {
        return GetField<GameObject>(window, "_window");
    }

    /// <summary>Sets a serialized field (private ones and those of base classes too), as the editor fills them.</summary>
    public static void SetField(object target, string name, object value)
    {
        FindField(target, name).SetValue(target, value);
    }

    public static T GetField<T>(object target, string name)
    {
        return (T)FindField(target, name).GetValue(target);
    }

    private static System.Reflection.FieldInfo FindField(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field;
            }
        }

        throw new ArgumentException($"{target.GetType().Name} has no field {name}");
    }

    private static void RegisterAssets()
    {
        EngineHost.RegisterResource("Sounds/SoundItemPoolObject", Prefabs.Create<SoundItemPoolObject>("SoundItemPoolObject").gameObject);
        // The test suite panel is saved hidden; MediationTestSuiteShowButton opens it.
        var testSuite = StoreAndAds.TestSuite();
        EngineHost.RegisterResource("MediationTestSuiteController", testSuite);
        EngineHost.RegisterResource("TutorialFinger", Prefabs.Create<TutorialFinger>("TutorialFinger").gameObject);
    }

    /// <summary>
    /// Builds a scene as Unity loads one: its objects (inactive until injected), and a scene
    /// context that runs the installers every scene has, injects the objects and wakes them.
    /// </summary>
    private static void BuildScene(string level)
    {
        var root = new GameObject(level);
        root.SetActive(false);
        var contextObject = new GameObject("SceneContext");
        contextObject.SetActive(false);
        var context = contextObject.AddComponent<SceneContext>();
        context.Installers.Add(contextObject.AddComponent<CommonPopupInstaller>());
        context.Installers.Add(contextObject.AddComponent<BackButtonInstaller>());
        if (SceneBuilders.TryGetValue(level, out var build))
        {
            build(root.transform);
        }

        foreach (var installer in root.GetComponentsInChildren<MonoInstaller>(true))
        {
            context.Installers.Add(installer);
        }

        Scene = context;
        context.Run();
    }
}

/// <summary>The logo scene: LogoLoadingController, LogoController and its windows, with the buttons the user presses.</summary>
public class LogoScene
{
    public readonly LogoLoadingController LoadingController;
    public readonly WindowVerifyAge AgeWindow;
    public readonly ButtonAcceptAge AcceptAgeButton;
    public readonly TextMeshProInput AgeInput;
    public readonly WindowsTermsOfUse TermsWindow;
    public readonly UnityEngine.UI.Button AcceptTermsButton;
    public readonly WindowAskForConsent ConsentWindow;
    public readonly UnityEngine.UI.Button AgreeButton;
    public readonly UnityEngine.UI.Button ContinueButton;

    public LogoScene(Transform root)
    {
        var logoController = GameBoot.Add<LogoController>("LogoController", root);
        var logoAnimation = Prefabs.CreateObject<WindowLogoAnimation>("WindowLogoAnimation", root);
        GameBoot.SetField(logoAnimation, "_logoDelay", 2f);

        AgeWindow = GameBoot.Add<WindowVerifyAge>("WindowVerifyAge", root);
        AgeInput = Prefabs.CreateObject<TextMeshProInput>("AgeInput", AgeWindow.transform);
        AcceptAgeButton = GameBoot.Add<ButtonAcceptAge>("ButtonAcceptAge", AgeWindow.transform);
        GameBoot.SetField(AcceptAgeButton, "_window", AgeWindow);
        Prefabs.Fill(AcceptAgeButton, 2);
        GameBoot.SetField(AgeWindow, "_textMeshProInput", AgeInput);
        GameBoot.SetField(AgeWindow, "_buttonAcceptAge", AcceptAgeButton);
        Prefabs.Fill(AgeWindow, 1);

        TermsWindow = Prefabs.CreateObject<WindowsTermsOfUse>("WindowsTermsOfUse", root);
        AcceptTermsButton = Button("AcceptTerms", TermsWindow.transform, TermsWindow.End);

        ConsentWindow = Prefabs.CreateObject<WindowAskForConsent>("WindowAskForConsent", root);
        var pages = new List<GameObject>();
        GameBoot.SetField(ConsentWindow, "_startPageObjs", pages);
        GameBoot.SetField(ConsentWindow, "_agreePageObjs", new List<GameObject>());
        GameBoot.SetField(ConsentWindow, "_disagreePageObjs", new List<GameObject>());
        AgreeButton = Button("Agree", ConsentWindow.transform, () => ConsentWindow.ConsentGetResult(true));
        pages.Add(AgreeButton.gameObject);
        ContinueButton = Button("Continue", ConsentWindow.transform, ConsentWindow.End);
        AddLinksAndDisagree();

        GameBoot.SetField(logoController, "_logoWindows",
            new List<AbstractLogoWindow> { logoAnimation, AgeWindow, TermsWindow, ConsentWindow });
        LoadingController = GameBoot.Add<LogoLoadingController>("LogoLoadingController", root);
        GameBoot.SetField(LoadingController, "_logoController", logoController);
        Prefabs.Fill(LoadingController, 1);
    }

    /// <summary>Answers whichever window waits for the user, through its own input and buttons.</summary>
    public void Answer(int age)
    {
        if (AgeWindow.gameObject.activeInHierarchy && GameBoot.GetWindow(AgeWindow).activeInHierarchy)
        {
            if (TouchScreenKeyboard.Current == null || !TouchScreenKeyboard.Current.active)
            {
                GameBoot.Tap(AgeInput);
            }
            else if (TouchScreenKeyboard.Current.text != age.ToString())
            {
                TouchScreenKeyboard.Current.text = age.ToString();
            }
            else
            {
                GameBoot.Tap(AcceptAgeButton);
            }
        }
        else if (GameBoot.GetWindow(TermsWindow).activeInHierarchy)
        {
            AcceptTermsButton.Press();
        }
        else if (GameBoot.GetWindow(ConsentWindow).activeInHierarchy)
        {
            (AgreeButton.gameObject.activeInHierarchy ? AgreeButton : ContinueButton).Press();
        }
    }

    public ButtonOpenTMPurl TermsLink { get; private set; }
    public ButtonOpenTMPurl PrivacyLink { get; private set; }
    public UnityEngine.UI.Button DisagreeButton { get; private set; }

    /// <summary>The terms window's links; the consent window's disagree button, and the page each answer shows.</summary>
    private void AddLinksAndDisagree()
    {
        var terms = GameBoot.GetWindow(TermsWindow).transform;
        TermsLink = Link("TermsLink", terms, GameScenes.TermsUrl);
        PrivacyLink = Link("PrivacyLink", terms, GameScenes.PrivacyUrl);
        DisagreeButton = Button("Disagree", ConsentWindow.transform, () => ConsentWindow.ConsentGetResult(false));
        GameBoot.GetField<List<GameObject>>(ConsentWindow, "_startPageObjs").Add(DisagreeButton.gameObject);
        var consent = GameBoot.GetWindow(ConsentWindow).transform;
        GameBoot.GetField<List<GameObject>>(ConsentWindow, "_agreePageObjs").Add(GarageScene.Child("AgreePage", consent, Vector3.zero).gameObject);
        GameBoot.GetField<List<GameObject>>(ConsentWindow, "_disagreePageObjs").Add(GarageScene.Child("DisagreePage", consent, Vector3.zero).gameObject);
    }

    private static ButtonOpenTMPurl Link(string name, Transform window, string url)
    {
        var link = GameBoot.Add<ButtonOpenTMPurl>(name, window);
        GameBoot.SetField(link, "_url", url);
        GameBoot.SetField(link, "_tmp", link.gameObject.AddComponent<TMPro.TextMeshPro>());
        return link;
    }

    private static UnityEngine.UI.Button Button(string name, Transform window, Action onClick)
    {
        var button = GameBoot.Add<UnityEngine.UI.Button>(name, GameBoot.GetWindow(window.GetComponent<AbstractLogoWindow>()).transform);
        button.onClick.AddListener(() => onClick());
        return button;
    }
}
