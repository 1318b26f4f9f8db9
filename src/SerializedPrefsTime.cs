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
    /// The same culture writes and parses. Text saved under one culture's AM/PM markers may not
    /// parse under another.
    /// </summary>
    private CultureInfo _provider = CultureInfo.CurrentCulture;

    public SerializedPrefsTime(string prefsName, DateTime defaultValue) : base(prefsName, defaultValue)
    {

    }

    protected override DateTime GetValue()
    {
        return DateTime.ParseExact(
            PlayerPrefs.GetString(_prefsName, _defaultValue.ToString(_timeFormatter, _provider)),
            _timeFormatter, _provider);
    }

    protected override void SetValue(DateTime value)
    {
        PlayerPrefs.SetString(_prefsName, value.ToString(_timeFormatter, _provider));
    }
}
