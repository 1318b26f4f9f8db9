using System;
using UnityEngine;

/// <summary>
/// Writes each line to the Unity console (in colour when one is given) and raises OnLog with the
/// same text, the tag in front: "[DEBUG_ADS] Banner show".
/// </summary>
public class DebugService : IDebugService
{
    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event Action<string> OnLog = message => { };

    public void Log(string message)
    {
        Write(string.Empty, message, null);
    }

    public void Log(string message, Color color)
    {
        Write(string.Empty, message, color);
    }

    public void Log(string tag, string message)
    {
        Write(tag, message, null);
    }

    public void Log(string tag, string message, Color color)
    {
        Write(tag, message, color);
    }

    private void Write(string tag, string message, Color? color)
    {
        var text = string.IsNullOrEmpty(tag) ? message : string.Format("[{0}] {1}", tag, message);
        if (color.HasValue)
        {
            text = text.Color(color.Value);
        }

        Debug.Log(text);
        OnLog(text);
    }
}
