/*
 * A debug screen that draws three IMGUI buttons. Each button sends the injected
 * ISystemDialogService a sample dialog with one, two or three answers that log their clicks, plus
 * a dismiss callback that logs too. Which service is bound decides whether anything appears.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class SystemDialogDemo : MonoBehaviour
{
    [Inject] private readonly ISystemDialogService _systemDialogService;
    private float _deltaTime;

    public void OnGUI()
    {
        // Sizes scale with the screen: at 1080×1920 the font is (int)37.8 = 37, and the buttons
        // are 378×288 and sit 108 pixels from the left.
        GUI.skin.button.fontSize = (int)(0.035f * Screen.width);

        var width = 0.35f * Screen.width;
        var height = 0.15f * Screen.height;
        var widthOffset = 0.1f * Screen.width;

        // GUI.Button returns true in the OnGUI call that handles the click, so each click builds
        // and shows one fresh dialog.
        if (GUI.Button(new Rect(widthOffset, 0.05f * Screen.height, width, height), "Dialog with one\npossible answer"))
        {
            _systemDialogService.Show(new MobileSystemDialog(
                "Dialog title",
                "Dialog body",
                new List<MobileSystemDialogButton>
                                {
                        new MobileSystemDialogButton("Answer 1", () => Debug.Log("Answer 1 click")),
                                },
                () => Debug.Log("dissmis")
                ));
        }

        // Tops at 5%, 22.5% and 40% of the height leave a 2.5% gap under each 15%-tall button.
        if (GUI.Button(new Rect(widthOffset, 0.225f * Screen.height, width, height), "Dialog with two\npossible answers"))
        {
            _systemDialogService.Show(new MobileSystemDialog(
                "Dialog title",
                "Dialog body",
                new List<MobileSystemDialogButton>
                                {
                        new MobileSystemDialogButton("Answer 1", () => Debug.Log("Answer 1 click")),
                        new MobileSystemDialogButton("Answer 2", () => Debug.Log("Answer 2 click")),
                                },
                () => Debug.Log("dissmis")
                ));
        }

        if (GUI.Button(new Rect(widthOffset, 0.4f * Screen.height, width, height), "Dialog with three\npossible answers"))
        {
            _systemDialogService.Show(new MobileSystemDialog(
                "Dialog title",
                "Dialog body",
                new List<MobileSystemDialogButton>
                                {
                        new MobileSystemDialogButton("Answer 1", () => Debug.Log("Answer 1 click")),
                        new MobileSystemDialogButton("Answer 2", () => Debug.Log("Answer 2 click")),
                        new MobileSystemDialogButton("Answer 3", () => Debug.Log("Answer 3 click")),
                                },
                () => Debug.Log("dissmis")
                ));
        }
    }
}
