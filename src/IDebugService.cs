using System;
using UnityEngine;

/// <summary>
/// The app's log: every line goes to the console and to OnLog, so the cheat panel and the ads test
/// suite can show it. A tag such as "DEBUG_ADS" or "DEBUG_INAPP" is kept in the text, which is how
/// those listeners filter the lines.
/// </summary>
public interface IDebugService
{
    event Action<string> OnLog;

    void Log(string message);

    void Log(string message, Color color);

    void Log(string tag, string message);

    void Log(string tag, string message, Color color);
}
