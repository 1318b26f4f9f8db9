// Stand-in for Stan's Assets "Mobile Native Popups" MNPopup (the real one opens a native system
// dialog). Show makes the popup the current one (MNPopup.Current) and adds it to MNPopup.Shown; the
// dialog then waits for the host, which answers as a user would with Pick(label) or Dismiss().
using System;
using System.Collections.Generic;
using SdkStandIns;

public class MNPopup
{
    private static readonly List<MNPopup> _shown = new List<MNPopup>();

    private readonly List<KeyValuePair<string, Action>> _actions = new List<KeyValuePair<string, Action>>();
    private readonly List<Action> _dismissListeners = new List<Action>();

    static MNPopup()
    {
        SdkFrames.OnReset(() =>
        {
            _shown.Clear();
            Current = null;
        });
    }

    public MNPopup(string title, string message)
    {
        Title = title;
        Message = message;
    }

    /// <summary>Host view: the popup on screen, waiting for an answer, or null.</summary>
    public static MNPopup Current { get; private set; }

    /// <summary>Host view: every popup shown, in order.</summary>
    public static IReadOnlyList<MNPopup> Shown => _shown;

    public string Title { get; }
    public string Message { get; }
    public bool IsOpen { get; private set; }

    /// <summary>The button labels, in the order they were added.</summary>
    public IReadOnlyList<string> ActionLabels
    {
        get
        {
            var labels = new List<string>();
            foreach (var action in _actions) labels.Add(action.Key);
            return labels;
        }
    }

    public void AddAction(string title, Action callback)
    {
        _actions.Add(new KeyValuePair<string, Action>(title, callback));
    }

    public void AddDismissListener(Action callback)
    {
        _dismissListeners.Add(callback);
    }

    public void Show()
    {
        IsOpen = true;
        Current = this;
        _shown.Add(this);
    }

    /// <summary>Host: the user presses the button with this label; the popup closes and its action runs.</summary>
    public void Pick(string label)
    {
        if (!IsOpen) throw new InvalidOperationException($"Popup \"{Title}\" is not open.");

        int index = _actions.FindIndex(a => a.Key == label);
        if (index < 0)
        {
            throw new ArgumentException($"Popup \"{Title}\" has no button \"{label}\"; it has: {string.Join(", ", ActionLabels)}", nameof(label));
        }

        Close();
        _actions[index].Value?.Invoke();
    }

    /// <summary>Host: the user dismisses the popup (back button or a tap outside); the dismiss listeners run.</summary>
    public void Dismiss()
    {
        if (!IsOpen) throw new InvalidOperationException($"Popup \"{Title}\" is not open.");

        Close();
        foreach (var listener in _dismissListeners)
        {
            listener?.Invoke();
        }
    }

    private void Close()
    {
        IsOpen = false;
        if (Current == this)
        {
            Current = null;
        }
    }
}
