/*
 * An input source driven by the touch screen keyboard. Tick polls the open keyboard's text and
 * forwards changes. When the keyboard goes from active to inactive, Tick ends input for the
 * current listener.
 */
using UnityEngine;
using Zenject;

public class MobileTextInput : AbstractTextInput
{
    private TouchScreenKeyboard _keyboard = null;

    private bool KeyboardState
    {
        get { return _keyboard != null && _keyboard.active; }
    }

    private bool _cachedKeyboardState = false;

    public override void Tick()
    {
        if (_currentTextInputListener == null) { return; }

        if (KeyboardState && !string.Equals(_text, _keyboard.text))
        {
            _text = _keyboard.text;

            InputEvent(_text);
        }

        // Only a change in the keyboard's active state goes further, so an already-closed keyboard
        // is not processed again each frame.
        if (KeyboardState == _cachedKeyboardState) { return; }

        _cachedKeyboardState = KeyboardState;

        if (_cachedKeyboardState) { return; }

        // This calls base because the override returns early once the keyboard is no longer
        // active.
        base.StopInput();
    }

    public override void StartInput(AbstactTextInputListener textInputListener, string startText = "", TouchScreenKeyboardType touchScreenKeyboardType = TouchScreenKeyboardType.Default)
    {
        // Nothing happens if keyboards are unsupported or one is already showing.
        if (!TouchScreenKeyboard.isSupported || TouchScreenKeyboard.visible) { return; }

        base.StartInput(textInputListener, startText, TouchScreenKeyboardType.Default);

        // The requested keyboard type is used here; the base call receives only Default.
        _keyboard = TouchScreenKeyboard.Open(startText, touchScreenKeyboardType, false, false, false);
    }

    public override void StopInput()
    {
        if (!KeyboardState) { return; }

        _keyboard.active = false;

        base.StopInput();
    }

    public override void SetText(string text)
    {
        base.SetText(text);

        if (!KeyboardState) { return; }

        // The new text is pushed into the keyboard only while it is open.
        _keyboard.text = text;
    }
}
