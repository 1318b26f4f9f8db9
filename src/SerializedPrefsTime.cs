using System;
using UnityEngine;
using System.Globalization;

public class SerializedPrefsTime : SerializedPrefsValue<DateTime>
{
    /// <summary>
    /// `hh` with `tt` gives a 12-hour clock plus an AM/PM marker. `zzz` keeps the offset, e.g.
    /// "+02:00". Sub-second precision is dropped.
    /// </summary>
    private readonly string _timeFormatter = "yyyy.MM.dd hh.mm.ss tt zzz";
    /// <summary>
    /// Values are written with the invariant culture, so the AM/PM marker is always there and a
    /// change of the device language does not change the text. Text saved before under the
    /// device culture still reads with that culture; text that reads with neither gives the default.
    /// </summary>
    private CultureInfo _provider = CultureInfo.InvariantCulture;

    public SerializedPrefsTime(string prefsName, DateTime defaultValue) : base(prefsName, defaultValue)
    {

    }

    protected override DateTime GetValue()
    {
        var text = PlayerPrefs.GetString(_prefsName, _defaultValue.ToString(_timeFormatter, _provider));
        DateTime value;
        return DateTime.TryParseExact(text, _timeFormatter, _provider, DateTimeStyles.None, out value)
            || DateTime.TryParseExact(text, _timeFormatter, CultureInfo.CurrentCulture, DateTimeStyles.None, out value)
            ? value
            : _defaultValue;
    }

    protected override void SetValue(DateTime value)
    {
        PlayerPrefs.SetString(_prefsName, value.ToString(_timeFormatter, _provider));
    }
}
