/*
 * Window popup adding a virtual AskToClosePopup hook with success and failure callbacks.
 */
using System;

public class PopupScreenWindowWithCloseConfirmation : PopupScreenWindow
{
    public virtual void AskToClosePopup(Action OnSuccess, Action OnFailed)
    {
    }
}
