/*
 * Stores a bool in PlayerPrefs as the int 1 or 0. Any nonzero stored int reads as true, and a
 * missing key reads as the default.
 */
using UnityEngine;

public sealed class SerializedPrefsBool : SerializedPrefsValue<bool>
{
    public SerializedPrefsBool(string prefsName, bool defaultValue) : base(prefsName, defaultValue)
    {
    }

    protected override bool GetValue()
    {
        return PlayerPrefs.GetInt(_prefsName, _defaultValue ? 1 : 0) != 0;
    }

    protected override void SetValue(bool value)
    {
        PlayerPrefs.SetInt(_prefsName, value ? 1 : 0);
    }
}
