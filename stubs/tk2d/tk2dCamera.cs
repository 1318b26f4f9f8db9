// Stand-in for 2D Toolkit's camera, camera anchor, resolution override and platform setting (the real
// package cannot run here): plain components and values; nothing changes the view.
using System;
using UnityEngine;

/// <summary>tk2d's camera settings on a Camera object.</summary>
public class tk2dCamera : MonoBehaviour
{
    private tk2dCameraResolutionOverride _resolutionOverride = new tk2dCameraResolutionOverride();

    /// <summary>Zoom (1 = native size).</summary>
    public float ZoomFactor { get; set; } = 1f;

    /// <summary>The resolution override in use.</summary>
    public tk2dCameraResolutionOverride CurrentResolutionOverride
    {
        get { return _resolutionOverride; }
    }
}

/// <summary>How the camera fits a screen whose resolution differs from the native one.</summary>
[Serializable]
public class tk2dCameraResolutionOverride
{
    public enum AutoScaleMode
    {
        None,
        FitWidth,
        FitHeight,
        FitVisible,
        StretchToFit,
        ClosestMultipleOfTwo,
        PixelPerfect,
        Fill
    }

    public AutoScaleMode autoScaleMode = AutoScaleMode.None;
}

/// <summary>Keeps its object at a corner or edge of a camera's view, offset in pixels.</summary>
public class tk2dCameraAnchor : MonoBehaviour
{
    public tk2dBaseSprite.Anchor AnchorPoint { get; set; } = tk2dBaseSprite.Anchor.UpperLeft;

    public Vector2 AnchorOffsetPixels { get; set; } = Vector2.zero;

    public Camera AnchorCamera { get; set; }
}

/// <summary>tk2d's global settings.</summary>
public class tk2dSystem
{
    /// <summary>The asset platform (resolution variant) in use, e.g. "2x".</summary>
    public static string CurrentPlatform { get; set; }
}
