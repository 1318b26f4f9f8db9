/*
 * Moves a tk2dCameraAnchor's pixel offset inward from the screen edges when DeviceInfo.IsIphoneX
 * is set. It recomputes the offset in Awake and on each orientation change reported by DeviceInfo.
 * The result is the anchor's starting offset plus an inset chosen by orientation and by whether
 * the anchor point's name contains Left, Right, Upper or Lower.
 */
using UnityEngine;
using Zenject;

public class IPhoneXAnchor : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    protected tk2dCameraAnchor _anchor = null;

    [Header("iPhone X offsets")]
    [SerializeField]
    protected float _topOffset   = 90F;

    [SerializeField]
    protected float _bottomOffset = 40F;


    [Inject]
    protected readonly DeviceInfo _deviceInfo = null;

    /// <summary>
    /// Captured once in Awake, so repeated refreshes add the inset to the original offset instead
    /// of stacking it.
    /// </summary>
    protected Vector2 _startOffset = Vector2.zero;

    protected bool IsLeftAnchor
    {
        // Matching uses the enum name text, so an anchor such as UpperLeft counts as both left and
        // upper.
        get { return _anchor.AnchorPoint.ToString().Contains("Left"); }
    }

    protected bool IsRightAnchor 
    {
        get { return _anchor.AnchorPoint.ToString().Contains("Right"); }
    }

    protected bool IsUpperAnchor 
    {
        get { return _anchor.AnchorPoint.ToString().Contains("Upper"); }
    }
    
    protected bool IsLowerAnchor 
    {
        get { return _anchor.AnchorPoint.ToString().Contains("Lower"); }
    }

    public Vector2 Offset
    {
        get { return _anchor.AnchorOffsetPixels; }
    }

    protected virtual void OnEnable()
    {
        _deviceInfo.OnScreenOrientationChange += ScreenOrientationChangeHandler;
    }

    protected virtual void OnDisable()
    {
        _deviceInfo.OnScreenOrientationChange -= ScreenOrientationChangeHandler;
    }

    protected virtual void Awake()
    {
        if (_anchor == null) { _anchor = GetComponent<tk2dCameraAnchor>(); }

        // The start offset must be read before Refresh writes the adjusted one.
        _startOffset = _anchor.AnchorOffsetPixels;

        Refresh();
    }

    private void ScreenOrientationChangeHandler(ScreenOrientation screenOrientation)
    {
        Refresh();
    }

    protected virtual void Refresh()
    {
        var offset = _startOffset + GetIPhoneXOffset();

        // The anchor is written only when the value actually changes.
        if (_anchor.AnchorOffsetPixels != offset) { _anchor.AnchorOffsetPixels = offset; }
    }

    protected Vector2 GetIPhoneXOffset()
    {
        if (!DeviceInfo.IsIphoneX)
        {
            return Vector2.zero;
        }

        switch (Screen.orientation)
        {
            case ScreenOrientation.LandscapeLeft:       return GetLandscapeLeft();
            case ScreenOrientation.LandscapeRight:      return GetLandscapeRight();
            case ScreenOrientation.Portrait:            return GetPortrait();
            case ScreenOrientation.PortraitUpsideDown:  return GetPortraitUpsideDown();
            default: return Vector2.zero;
        }
    }

    /// <summary>
    /// Left anchors move right by the top inset and right anchors move left by the bottom inset.
    /// LowerCenter also moves up by the bottom inset. With the defaults, UpperLeft gives (90, 0)
    /// and LowerRight gives (-40, 0).
    /// </summary>
    private Vector2 GetLandscapeLeft()
    {
        var x = 0F;
        if (IsLeftAnchor)
        {
            x = _topOffset;
        }
        else if (IsRightAnchor)
        {
            x = -_bottomOffset;
        }

        var y = _anchor.AnchorPoint == tk2dBaseSprite.Anchor.LowerCenter && DeviceInfo.IsIphoneX ? _bottomOffset : 0;

        return new Vector2(x, y);
    }

    /// <summary>
    /// The mirror of landscape left: left anchors get the bottom inset (40 by default) and right
    /// anchors get minus the top inset (-90 by default).
    /// </summary>
    public Vector2 GetLandscapeRight()
    {
        var x = 0f;
        if (IsLeftAnchor)
        {
            x = _bottomOffset;
        }
        else if (IsRightAnchor)
        {
            x = -_topOffset;
        }

        var y = _anchor.AnchorPoint == tk2dBaseSprite.Anchor.LowerCenter && DeviceInfo.IsIphoneX ? _bottomOffset : 0;

        return new Vector2(x, y);
    }

    /// <summary>
    /// Upper anchors move down by the top inset and lower anchors move up by the bottom inset.
    /// Centre-row anchors such as MiddleCenter get zero.
    /// </summary>
    private Vector2 GetPortrait()
    {
        var y = 0f;        
        if (IsUpperAnchor)
        {
            y = -_topOffset;
        }
        else if (IsLowerAnchor)
        {
            y = _bottomOffset;
        }

        return new Vector2(0f, y);
    }
	
	/// <summary>
	/// Upside down swaps the insets: with the defaults, upper anchors get -40 and lower anchors get
	/// 90.
	/// </summary>
	private Vector2 GetPortraitUpsideDown()
    {
        var y = 0f;        
        if (IsUpperAnchor)
        {
            y = -_bottomOffset;
        }
        else if (IsLowerAnchor)
        {
            y = _topOffset;
        }

        return new Vector2(0f, y);
    }
}
