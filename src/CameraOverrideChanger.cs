/*
 * Picks the tk2d camera's auto-scale mode once in Awake, based on the screen's aspect ratio.
 */
using UnityEngine;

public class CameraOverrideChanger : MonoBehaviour
{
    private tk2dCamera _tk2DCamera;
    private void Awake()
    {
        // At 1.7777778 or wider it fits height, otherwise width. For example, 2340x1080 gives
        // 2.17, so FitHeight; 1024x768 gives 1.33, so FitWidth.
        var autoScaleMode = ((float)Screen.width / Screen.height) >= 1.7777778f ? tk2dCameraResolutionOverride.AutoScaleMode.FitHeight : tk2dCameraResolutionOverride.AutoScaleMode.FitWidth;
        _tk2DCamera = GetComponent<tk2dCamera>();
        _tk2DCamera.CurrentResolutionOverride.autoScaleMode = autoScaleMode;
    }
}
