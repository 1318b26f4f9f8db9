/*
 * Int stored in PlayerPrefs under _prefsName; reads give the default while the key is unset, and
 * writes go straight to PlayerPrefs.
 */
using UnityEngine;

public sealed class SerializedPrefsInt : SerializedPrefsValue<int>
{
    public SerializedPrefsInt(string prefsName, int defaultValue) : base(prefsName, defaultValue)
    {

    }

    protected override int GetValue()
    {
        return PlayerPrefs.GetInt(_prefsName, _defaultValue);
    }

    protected override void SetValue(int value)
    {
        PlayerPrefs.SetInt(_prefsName, value);
    }
}
