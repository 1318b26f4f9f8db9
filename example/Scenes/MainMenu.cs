using System;
using UnityEngine;

/// <summary>
/// The main menu (MainMenuController, Dedus' computer with the play button, Dedus himself, the
/// button to Level1), the Level1 scene's buttons, the appliance previews the computer shows and
/// the full-version popup the menu opens.
/// </summary>
public static partial class GameScenes
{
    /// <summary>The main menu that loaded last.</summary>
    public static MainMenuScene MainMenu { get; private set; }

    /// <summary>The Level1 scene that loaded last.</summary>
    public static Level1Scene Level1 { get; private set; }

    static partial void RegisterMainMenu()
    {
        GameBoot.SceneBuilders[LevelId.MainMenu.ToString()] = root => MainMenu = new MainMenuScene(root);
        foreach (ApplianceId appliance in Enum.GetValues(typeof(ApplianceId)))
        {
            var preview = appliance == ApplianceId.E_Microwave
                ? Prefabs.Create<Microwave>(appliance.ToString())
                : Prefabs.Create<BaseAppliance>(appliance.ToString());
            EngineHost.RegisterResource($"Appliances/{appliance}", preview.gameObject);
        }

        StoreAndAds.RegisterFullVersionPopup();
    }

    static partial void RegisterOtherLevels()
    {
        GameBoot.SceneBuilders[LevelId.Level1.ToString()] = root => Level1 = new Level1Scene(root);
    }
}

public class MainMenuScene
{
    /// <summary>Where the computer and Dedus wait before they move in.</summary>
    public static readonly Vector3 ComputerHidden = new Vector3(0f, -10f, 0f);
    public static readonly Vector3 DedusHidden = new Vector3(-10f, 0f, 0f);
    public static readonly Vector3 PlayHidden = new Vector3(0f, -8f, 0f);

    public readonly MainMenuController Controller;
    public readonly DedusComputer Computer;
    public readonly Transform Dedus;
    public readonly BigButtonPlay Play;
    public readonly Transform ApplianceWp;
    public readonly LevelChangerButton Level1Button;
    public readonly MainMenuStore Store;

    public MainMenuScene(Transform root)
    {
        Computer = GameBoot.Add<DedusComputer>("DedusComputer", root);
        Computer.transform.localPosition = ComputerHidden;
        Play = GameBoot.Add<BigButtonPlay>("PlayButton", Computer.transform);
        Play.transform.localPosition = PlayHidden;
        GameBoot.SetField(Computer, "_playBtn", Play.gameObject);
        ApplianceWp = new GameObject("ApplianceWp").transform;
        ApplianceWp.SetParent(Computer.transform, false);
        GameBoot.SetField(Computer, "_applianceWp", ApplianceWp);
        GameBoot.SetField(Computer, "_screenLineDelay", 1f);
        Prefabs.Fill(Computer, 1);

        Dedus = new GameObject("Dedus").transform;
        Dedus.SetParent(root, false);
        Dedus.localPosition = DedusHidden;

        Controller = GameBoot.Add<MainMenuController>("MainMenuController", root);
        GameBoot.SetField(Controller, "_dedusPC", Computer);
        GameBoot.SetField(Controller, "_dedusChar", Dedus);

        Level1Button = GameBoot.Add<LevelChangerButton>("Level1Button", root);
        GameBoot.SetField(Level1Button, "_levelId", LevelId.Level1);
        Store = new MainMenuStore(root);
        AddSettingsCloseAppAndMusic(root);
    }

    public PopupOpenButton SettingsButton { get; private set; }

    /// <summary>Asks whether to leave the app; the back key presses it at the menu.</summary>
    public CloseAppButton CloseAppButton { get; private set; }

    /// <summary>The settings button, the close-app button bound for the back key, and the music.</summary>
    private void AddSettingsCloseAppAndMusic(Transform root)
    {
        SettingsButton = GameBoot.Add<PopupOpenButton>("SettingsButton", root);
        GameBoot.SetField(SettingsButton, "_popupId", PopupId.Settings);
        CloseAppButton = GameBoot.Add<CloseAppButton>("CloseAppButton", root);
        GameScenes.BindBackKey(root, null, CloseAppButton);
        GameBoot.Add<BGMusicController>("BGMusicController", root);
    }
}

/// <summary>Level1: a button back to the main menu (no load screen) and one that reloads the level.</summary>
public class Level1Scene
{
    public readonly Transform Root;
    public readonly LevelChangerButton BackButton;
    public readonly LevelChangerReloadSceneButton ReloadButton;

    public Level1Scene(Transform root)
    {
        Root = root;
        BackButton = GameBoot.Add<LevelChangerButton>("BackButton", root);
        GameBoot.SetField(BackButton, "_levelId", LevelId.MainMenu);
        GameBoot.SetField(BackButton, "_withLoadScreen", false);
        ReloadButton = GameBoot.Add<LevelChangerReloadSceneButton>("ReloadButton", root);
        GameScenes.BindBackKey(root, BackButton, null);
    }
}
