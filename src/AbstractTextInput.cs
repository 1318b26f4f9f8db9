/*
 * A base for text input sources that tracks one current listener, raises activate and deactivate
 * events, and holds a text buffer. Subclasses read input in Tick and report changed text through
 * InputEvent.
 */
using UnityEngine;
using Zenject;

public abstract class AbstractTextInput : ITextInput, ITickable
{
    protected string _text = string.Empty;

    protected AbstactTextInputListener _currentTextInputListener = null;

    public abstract void Tick();

    public event System.Action<string> OnInput = (text) => { };
    public event System.Action<AbstactTextInputListener> OnActivate = (listener) => { };
    public event System.Action<AbstactTextInputListener> OnDeactivate = (listener) => { };

    public virtual void StartInput(AbstactTextInputListener textInputListener, string startText = "", TouchScreenKeyboardType touchScreenKeyboardType = TouchScreenKeyboardType.Default)
    {
        // Activating first raises OnDeactivate for the previous listener, which makes that
        // listener drop focus.
        ActivateInputListener(textInputListener);

        // The buffer is seeded after activation, so edits start from the listener's current text.
        _text = startText;
    }

    public virtual void StopInput()
    {
        DeactivateInputListener(_currentTextInputListener);

        // Clearing the listener makes subclass Tick methods stop processing input.
        _currentTextInputListener = null;
    }

    public virtual void SetText(string text)
    {
        _text = text;
    }

    protected void ActivateInputListener(AbstactTextInputListener textInputListener)
    {
        if (_currentTextInputListener != null) { DeactivateInputListener(_currentTextInputListener); }

        if (textInputListener == null) { return; }

        _currentTextInputListener = textInputListener;

        OnActivate(textInputListener);
    }

    protected void DeactivateInputListener(AbstactTextInputListener textInputListener)
    {
        // With no current listener, stopping raises no event.
        if (textInputListener == null) { return; }

        OnDeactivate(textInputListener);
    }

    protected void InputEvent(string text)
    {
        OnInput(text);
    }
}
