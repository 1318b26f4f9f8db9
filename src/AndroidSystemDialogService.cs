/*
 * Shows a MobileSystemDialog as an Android MNPopup, carrying over its title, body, buttons and
 * dismiss callback; on other platforms Show does nothing.
 */
using System;
using UnityEngine;

public class AndroidSystemDialogService : ISystemDialogService
{
    public void Show(MobileSystemDialog mobileSystemDialog)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        var popup = new MNPopup(mobileSystemDialog.TitleText, mobileSystemDialog.BodyText);

        foreach (var button in mobileSystemDialog.Buttons)
        {
            // Each iteration captures its own button, so every action stays matched to its label.
            popup.AddAction(button.ButtonLabel, () => button.Action());
        }

        popup.AddDismissListener(() =>
        {
            // OnDismiss can be null, since the constructor makes it optional.
            mobileSystemDialog.OnDismiss?.Invoke();
        });

        popup.Show();
    }
}
