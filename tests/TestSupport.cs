using System;
using UnityEngine;
using Xunit;
using Zenject;

/// <summary>Helpers the tests share: prefabs as the Unity editor would hold them (serialized fields: GameBoot.SetField/GetField).</summary>
public static class TestSupport
{
    /// <summary>A prefab asset carrying one component, with a child that the component's fields may point at.</summary>
    public static T CreatePrefab<T>(string name) where T : Component
    {
        return EngineHost.CreatePrefab(name).AddComponent<T>();
    }

    /// <summary>The start (after the given setup of the install), played to the main menu.</summary>
    public static void BootToMenu(Action afterReset = null)
    {
        GameBoot.Boot(afterReset);
        Assert.True(GameBoot.PlayLogo(30));
    }

    /// <summary>Opens the settings from the main menu as a player does; the panel that holds its buttons.</summary>
    public static Transform OpenSettings()
    {
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.SettingsButton));
        EngineHost.RunSeconds(0.5f);
        return GameBoot.Container.Resolve<PopupManager>().GetComponentInChildren<PopupSettings>().transform.Find("Panel");
    }

    /// <summary>Opens the menu's settings, taps the named button on its panel and closes the settings.</summary>
    public static void TapInSettings(string button)
    {
        var panel = OpenSettings();
        Assert.True(GameBoot.Tap(panel.Find(button)));
        Assert.True(GameBoot.Tap(panel.parent.Find("CloseButton")));
        EngineHost.RunSeconds(0.5f);
    }

    /// <summary>A backdrop collider 10 units behind the object, under every tool's ray too (hits come in no order): each tool takes the nearest hit.</summary>
    public static void AddBackdrop(Transform front)
    {
        var backdrop = GameBoot.Add<BoxCollider>("Backdrop", front.parent);
        backdrop.size = new Vector3(40, 40, 1);
        backdrop.transform.position = front.position + new Vector3(0, 0, 10);
    }

    public static GameObject AddChild(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}

/// <summary>A project-context installer that runs the given bindings (for services tested before the whole start).</summary>
public class DelegateInstaller : MonoInstaller
{
    public Action<DiContainer> Bindings;

    public override void InstallBindings()
    {
        Bindings(Container);
    }

    public static DiContainer CreateProjectContext(Action<DiContainer> bindings)
    {
        var installer = new GameObject("ProjectContext").AddComponent<DelegateInstaller>();
        installer.Bindings = bindings;
        return ProjectContext.Create(installer).Container;
    }
}
