using System;
using System.Reflection;
using UnityEngine;
using Zenject;

/// <summary>Helpers the tests share: serialized fields and prefabs, as the Unity editor would fill them.</summary>
public static class TestSupport
{
    public static void SetField(object target, string name, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
        }

        throw new ArgumentException($"{target.GetType().Name} has no field {name}");
    }

    public static T GetField<T>(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return (T)field.GetValue(target);
            }
        }

        throw new ArgumentException($"{target.GetType().Name} has no field {name}");
    }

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
