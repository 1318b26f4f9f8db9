using UnityEngine;

/// <summary>
/// Extensions for GameObject.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Puts the object and all its children, at every depth, on the named layer (e.g. a helicopter
    /// part shown inside a popup goes to "Popups" so the popup camera draws it).
    /// </summary>
    public static void SetLayerRecursively(this GameObject gameObject, string layerName)
    {
        var layer = LayerMask.NameToLayer(layerName);
        SetLayer(gameObject.transform, layer);
    }

    private static void SetLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        for (var i = 0; i < root.childCount; i++)
        {
            SetLayer(root.GetChild(i), layer);
        }
    }
}
