using System;
using UnityEngine;
using Zenject;

/// <summary>Helpers the tests share: prefabs as the Unity editor would hold them (serialized fields: GameBoot.SetField/GetField).</summary>
public static class TestSupport
{
    /// <summary>A prefab asset carrying one component, with a child that the component's fields may point at.</summary>
    public static T CreatePrefab<T>(string name) where T : Component
    {
        return EngineHost.CreatePrefab(name).AddComponent<T>();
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
