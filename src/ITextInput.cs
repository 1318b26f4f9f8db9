using System;
using UnityEngine;

/// <summary>
/// The shared text input (the on-screen keyboard). One listener holds it at a time; OnActivate and
/// OnDeactivate tell the others, and OnInput carries the typed text.
/// </summary>
public interface ITextInput
{
    event Action<string> OnInput;
    event Action<AbstactTextInputListener> OnActivate;
    event Action<AbstactTextInputListener> OnDeactivate;

    void StartInput(AbstactTextInputListener textInputListener, string startText = "", TouchScreenKeyboardType touchScreenKeyboardType = TouchScreenKeyboardType.Default);

    void StopInput();

    void SetText(string text);
}
