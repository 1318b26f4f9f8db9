/*
 * Builds prefab assets and scene objects by adding a component and then filling its empty
 * serialized references through reflection. Create registers a prefab through EngineHost, and
 * CreateObject makes a plain GameObject, parented if asked; both hand the new component to Fill
 * with depth 3. Fill walks the type chain up to MonoBehaviour and asks Blank for a named child for
 * each empty serializable reference. GameObject and Transform fields get a child at any depth;
 * component fields get one only while depth is above zero, and each nested component is filled
 * with one less depth, so the recursion ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds prefab assets as the Unity editor would hold them: a GameObject with a component whose
/// serialized object references point at blank child objects carrying the referenced components.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// DeclaredOnly makes each type in the chain report only its own fields, so Fill sees inherited
    /// private fields once each.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>A prefab asset with component T, its serialized references filled.</summary>
    public static T Create<T>(string name) where T : Component
    {
        return (T)Create(typeof(T), name);
    }

    public static Component Create(Type type, string name)
    {
        var prefab = EngineHost.CreatePrefab(name);
        return Fill(prefab.AddComponent(ConcreteType(type)), 3);
    }

    /// <summary>A scene object with component T, its serialized references filled.</summary>
    public static T CreateObject<T>(string name, Transform parent = null) where T : Component
    {
        var gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent, false);
        }

        return (T)Fill(gameObject.AddComponent(ConcreteType(typeof(T))), 3);
    }

    /// <summary>Fills the component's empty serialized references to GameObjects and components with blank children.</summary>
    public static Component Fill(Component component, int depth)
    {
        for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(Fields))
            {
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                {
                    continue;
                }

                // References set before Fill, such as those from GameBoot.SetField, are kept.
                if (field.IsInitOnly || field.GetValue(component) as UnityEngine.Object != null)
                {
                    continue;
                }

                var value = Blank(field.FieldType, field.Name, component.transform, depth);
                if (value != null)
                {
                    field.SetValue(component, value);
                }
            }
        }

        return component;
    }

    private static UnityEngine.Object Blank(Type fieldType, string name, Transform parent, int depth)
    {
        if (fieldType == typeof(GameObject))
        {
            return Child(name, parent);
        }

        if (fieldType == typeof(Transform))
        {
            return Child(name, parent).transform;
        }

        // With depth 3 from Create, component children nest at most three levels below the root.
        if (!typeof(Component).IsAssignableFrom(fieldType) || depth <= 0)
        {
            return null;
        }

        var concrete = ConcreteType(fieldType);
        if (concrete == null)
        {
            return null;
        }

        var child = Child(name, parent);
        // Reuses a matching component the new object already carries rather than adding a second.
        var component = child.GetComponent(concrete) ?? child.AddComponent(concrete);
        return Fill(component, depth - 1);
    }

    private static GameObject Child(string name, Transform parent)
    {
        // A field named _window yields a child named window.
        var child = new GameObject(name.TrimStart('_'));
        child.transform.SetParent(parent, false);
        return child;
    }

    private static Type ConcreteType(Type type)
    {
        if (!type.IsAbstract && !type.IsInterface)
        {
            return type;
        }

        // Returns null when no concrete, non-generic-definition type in the same assembly derives
        // from it; Blank then leaves the field empty.
        return type.Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && type.IsAssignableFrom(t) && !t.IsGenericTypeDefinition);
    }
}
