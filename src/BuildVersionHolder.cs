/*
 * Lazily loads a version string from a text resource and caches it in a static field. A missing
 * resource leaves an empty string.
 */
using UnityEngine;

public class BuildVersionHolder
{
    private static string _loadedVersion;

    public static string GetVersion()
    {
        // An empty cache counts as not loaded, so with no resource every call repeats the lookup.
        if (string.IsNullOrEmpty(_loadedVersion))
        {
            Load();
        }
        return _loadedVersion;
    }

    private static void Load()
    {
        var asset = Resources.Load<TextAsset>("Configs/Version");
        if (asset != null)
        {
            _loadedVersion = asset.text;
        }
        else
        {
            _loadedVersion = string.Empty;
        }
    }
}
