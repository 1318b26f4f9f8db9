/*
 * A button that, when pressed, takes focus on a shared text input service, then receives typed
 * text from it, filters and stores it, and notifies subscribers. Focus is exclusive because the
 * service raises OnActivate to every listener, and each listener that is not the new one
 * deactivates itself. While focused, the service's OnInput feeds the Text setter, which also
 * writes the filtered value back to the service.
 */
using UnityEngine;
using Zenject;

public abstract class AbstactTextInputListener : AbstractButton
{
    [Inject]
    protected readonly ITextInput _textInput = null;

    [SerializeField]
    protected TouchScreenKeyboardType _touchScreenKeyboardType = default(TouchScreenKeyboardType);

    [SerializeField]
    protected GameObject _emptyDisplayText = null;

    private bool _activated = false;

    protected string _text = string.Empty;

    public event System.Action<string> OnTextChanged = (text) => {};

    public event System.Action OnFocusEnable   = () => {};
    public event System.Action OnFocusDisable  = () => {};

    public string Text
    {
        get
        {
            return _text;
        }

        set
        {
            // Filtering runs before anything else, so stored text, displayed text and the service
            // buffer all hold the filtered value.
            value = FilterText(value);

            // The service buffer is updated even when the value is unchanged, so a filter that
            // rejects a character also removes it from the service's copy.
            _textInput.SetText(value);

            if (string.Equals(_text, value)) { return; }

            _text = value;

            // The placeholder object is shown only while the text is null or empty.
            if (_emptyDisplayText != null) { _emptyDisplayText.SetActive(string.IsNullOrEmpty(value)); }

            SetText(value);

            OnTextChanged(value);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        _textInput.OnActivate += ActivateHandler;
        _textInput.OnDeactivate += DeactivateHandler;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        _textInput.OnActivate -= ActivateHandler;
        _textInput.OnDeactivate -= DeactivateHandler;

        // Dropping focus on disable unsubscribes InputHandler, so a hidden field stops receiving
        // keystrokes.
        Deactivate();
    }

    private void ActivateHandler(AbstactTextInputListener textInputListener)
    {
        // Another listener has taken focus.
        if (textInputListener != this) { Deactivate(); }
    }

    private void DeactivateHandler(AbstactTextInputListener textInputListener)
    {
        if (textInputListener == this) { Deactivate(); }
    }

    private void InputHandler(string text)
    {
        Text = text;
    }

    public void Activate()
    {
        // This guard keeps InputHandler from being subscribed twice.
        if (_activated) { return; }

        _activated = true;

        _textInput.OnInput += InputHandler;

        OnFocusEnable();

        // StartInput raises OnActivate on every listener, and ActivateHandler ignores this one.
        _textInput.StartInput(this, Text, _touchScreenKeyboardType);
    }

    public void Deactivate()
    {
        if (!_activated) { return; }

        _activated = false;

        _textInput.OnInput -= InputHandler;

        OnFocusDisable();
    }

    protected override void ButtonAction()
    {
        Activate();
    }

    protected virtual string FilterText(string text)
    {
        return text;
    }

    protected abstract void SetText(string text);
}
