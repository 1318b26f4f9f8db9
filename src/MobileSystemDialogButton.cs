/*
 * Data for a system dialog, set once in the constructors: title, body, a button list and an
 * optional dismiss callback, with each button pairing a label and an optional action.
 */
using System;

public class MobileSystemDialog
{
    public string TitleText { get; }
    public string BodyText { get; }
    public System.Collections.Generic.List<MobileSystemDialogButton> Buttons { get; }
    public Action OnDismiss { get; }

    public MobileSystemDialog(string titleText, string bodyText, System.Collections.Generic.List<MobileSystemDialogButton> buttons, Action onDismiss = null)
    {
        TitleText = titleText;
        BodyText = bodyText;
        Buttons = buttons;
        OnDismiss = onDismiss;
    }
}

public class MobileSystemDialogButton
{
    private readonly Action _action;
    public string ButtonLabel { get; }

    public MobileSystemDialogButton(string buttonLabel, Action action = null)
    {
        ButtonLabel = buttonLabel;
        _action = action;
    }

    /// <summary>
    /// With no action given, clicking does nothing instead of throwing.
    /// </summary>
    public void Action() => _action?.Invoke();
}
