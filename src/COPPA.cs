/*
 * Keeps the user's age in a player-prefs-backed int and raises an event after each change. Ages of
 * 12 or below count as under age.
 */
using System;
using UnityEngine;

public class COPPA
{
    private const int UnderAgeValue = 12;
    private const string UserAgePrefs = "USER_AGE";
    /// <summary>
    /// Starting with an empty handler lets SetAge invoke the event without a null check.
    /// </summary>
    public event Action OnAgeUpdate = ()=> {};
    
    /// <summary>
    /// Checks the prefs key directly rather than the wrapped value.
    /// </summary>
    public bool AgeExists => PlayerPrefs.HasKey(UserAgePrefs);
    public bool IsUnderAge => _age.Value <= UnderAgeValue;

    private SerializedPrefsInt _age = new SerializedPrefsInt(UserAgePrefs, 0);

    public void SetAge(int age)
    {
        _age.Value = age;
        OnAgeUpdate();
    }
}
