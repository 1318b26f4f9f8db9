// Stand-in for 2D Toolkit's UI system (tk2dUIManager, tk2dUIItem and the item controls; the real
// package cannot run here). Nothing reads the screen: the host presses items through
// tk2dUIItem.SimulateDown/SimulateMove/SimulateRelease/SimulateClick, which raise the item's events
// (and send its editor-set click message) as a touch on it would, while tk2dUIManager.Instance.InputEnabled is true. The manager raises
// OnInputUpdate every engine frame.
using System;
using UnityEngine;

/// <summary>The touch that presses an item (screen position).</summary>
public struct tk2dUITouch
{
    public Vector2 position;

    public tk2dUITouch(Vector2 position)
    {
        this.position = position;
    }
}

/// <summary>Scene-wide UI input switch and per-frame input event. Created on first use.</summary>
public class tk2dUIManager : MonoBehaviour
{
    private static tk2dUIManager _instance;
    private bool _subscribed;

    /// <summary>Raised once every frame (after the Update messages).</summary>
    public event Action OnInputUpdate;

    /// <summary>While false, presses on items do nothing.</summary>
    public bool InputEnabled { get; set; } = true;

    /// <summary>The manager of the scene; one is created on a new GameObject if none exists.</summary>
    public static tk2dUIManager Instance
    {
        get
        {
            if (Instance__NoCreate == null)
            {
                _instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            }
            return _instance;
        }
    }

    /// <summary>The existing manager, or null (none is created).</summary>
    public static tk2dUIManager Instance__NoCreate
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<tk2dUIManager>();
            }
            return _instance;
        }
    }

    /// <summary>The camera that shows the given UI object: a tk2dUICamera whose camera renders its layer, else Camera.main.</summary>
    public Camera GetUICameraForControl(GameObject go)
    {
        Camera fallback = null;
        foreach (tk2dUICamera uiCamera in FindObjectsOfType<tk2dUICamera>())
        {
            Camera camera = uiCamera.GetComponent<Camera>();
            if (camera == null)
            {
                continue;
            }
            if (go != null && (camera.cullingMask & (1 << go.layer)) != 0)
            {
                return camera;
            }
            if (fallback == null)
            {
                fallback = camera;
            }
        }
        return fallback != null ? fallback : Camera.main;
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        if (!_subscribed)
        {
            _subscribed = true;
            EngineHost.Tick += RaiseInputUpdate;
        }
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        if (_subscribed)
        {
            _subscribed = false;
            EngineHost.Tick -= RaiseInputUpdate;
        }
    }

    private void RaiseInputUpdate()
    {
        if (this == null)
        {
            // Destroyed without messages (engine reset).
            Unsubscribe();
            return;
        }
        if (isActiveAndEnabled && OnInputUpdate != null)
        {
            OnInputUpdate();
        }
    }
}

/// <summary>A pressable UI item (on an object with a collider).</summary>
public class tk2dUIItem : MonoBehaviour
{
    private tk2dUITouch _touch;

    /// <summary>A touch went down on the item.</summary>
    public event Action OnDown;

    /// <summary>The touch that pressed the item went up (over the item or not).</summary>
    public event Action OnUp;

    /// <summary>The touch went down and up on the item.</summary>
    public event Action OnClick;

    /// <summary>The press ended (raised after OnUp and OnClick).</summary>
    public event Action OnRelease;

    /// <summary>True between a press and its release.</summary>
    public bool IsPressed { get; private set; }

    /// <summary>The message a click sends to ClickMessageTarget, as set in the editor (none when empty).</summary>
    public GameObject ClickMessageTarget;
    public string ClickMessage;

    /// <summary>The touch pressing the item (its last position).</summary>
    public tk2dUITouch Touch
    {
        get { return _touch; }
    }

    // ------------------------------------------------------------ host API

    /// <summary>
    /// The host presses the item at the current mouse position. Ignored while input is disabled,
    /// the object is inactive, or the item is already pressed.
    /// </summary>
    public void SimulateDown()
    {
        SimulateDown((Vector2)Input.mousePosition);
    }

    /// <summary>The host presses the item at a screen position (raises OnDown).</summary>
    public void SimulateDown(Vector2 screenPosition)
    {
        if (IsPressed || !InputEnabled() || !gameObject.activeInHierarchy)
        {
            return;
        }
        _touch = new tk2dUITouch(screenPosition);
        Down();
    }

    /// <summary>The host moves the pressing touch to a screen position (read through Touch.position).</summary>
    public void SimulateMove(Vector2 screenPosition)
    {
        _touch.position = screenPosition;
    }

    /// <summary>
    /// The host lifts the touch: OnUp, then OnClick (only when <paramref name="overItem"/>), then
    /// OnRelease. Ignored unless the item is pressed.
    /// </summary>
    public void SimulateRelease(bool overItem = true)
    {
        if (!IsPressed)
        {
            return;
        }
        Release(overItem);
    }

    /// <summary>A press and release on the item (OnDown, OnUp, OnClick, OnRelease), if input is enabled.</summary>
    public void SimulateClick()
    {
        if (!InputEnabled())
        {
            return;
        }
        if (!IsPressed)
        {
            Down();
        }
        if (IsPressed)
        {
            Release(true);
        }
    }

    // ------------------------------------------------------------ events

    private static bool InputEnabled()
    {
        return tk2dUIManager.Instance.InputEnabled;
    }

    private void Down()
    {
        IsPressed = true;
        OnDown?.Invoke();
    }

    private void Release(bool overItem)
    {
        IsPressed = false;
        OnUp?.Invoke();
        if (overItem)
        {
            OnClick?.Invoke();
            if (ClickMessageTarget != null && !string.IsNullOrEmpty(ClickMessage))
            {
                ClickMessageTarget.SendMessage(ClickMessage, null);
            }
        }
        OnRelease?.Invoke();
    }
}

/// <summary>Base of the controls that work with the tk2dUIItem set in uiItem.</summary>
public class tk2dUIBaseItemControl : MonoBehaviour
{
    /// <summary>The item whose presses the control follows (set by the host, as in the editor).</summary>
    public tk2dUIItem uiItem;
}

/// <summary>Drags its object with the pressing touch in the real package; here plain (the game moves its items itself).</summary>
public class tk2dUIDragItem : tk2dUIBaseItemControl
{
}

/// <summary>Scales its object on press in the real package; here plain.</summary>
public class tk2dUITweenItem : tk2dUIBaseItemControl
{
}

/// <summary>A scroll area: Value is the scroll position from 0 (start) to 1 (end).</summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
    private float _value;

    /// <summary>The item behind the content that receives presses on the area.</summary>
    public tk2dUIItem backgroundUIItem;

    public float Value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}

/// <summary>Marks a camera whose view holds UI items.</summary>
public class tk2dUICamera : MonoBehaviour
{
}
