/*
 * Lets the user press and drag a tk2d UI item, then drop it on a matching target or click it. On
 * press it subscribes to the UI manager's input update so the item follows the touch, and it sets
 * local z _zOffsetOnStartDrag below the origin. On release it unsubscribes. A release within 0.5
 * units of the origin in x and y counts as a click and is checked against _target. A longer move
 * sphere-casts for any target whose Compare accepts _id. A failed drop tweens the item back to the
 * origin captured in Start.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class AbstractDragAndClickItem<T, U> : tk2dUIBaseItemControl where U : AbstractDragAndDropTarget<T>
{
    [SerializeField]
    protected float _zOffsetOnStartDrag = 10;

    /// <summary>
    /// Only ButtonDown checks this flag; ButtonRelease still finishes a drag that is already
    /// running.
    /// </summary>
    private bool _dragEnabled = true;

    /// <summary>
    /// World-space gap between the item and the touch point at press time; CalculateNewPos adds it
    /// so the item keeps its grip point instead of centring on the finger.
    /// </summary>
    protected Vector3 offset = Vector3.zero;

    private BoxCollider _collider;

    /// <summary>
    /// Local position taken once in Start; its z is the base for the lift on drag and the reset
    /// after the return tween.
    /// </summary>
    protected Vector3 _originPos;

    /// <summary>
    /// Stops UpdateBtnPosition being subscribed twice and tells OnDisable whether it still has to
    /// unsubscribe.
    /// </summary>
    private bool _dragInProgress = false;


    protected virtual T _id
    {
        get
        {
            return default(T);
        }
    }

    protected virtual U _target
    {
        get
        {
            return null;
        }
    }

    public BoxCollider Collider
    {
        get
        {
            if (_collider == null)
            {
                _collider = GetComponent<BoxCollider>();
            }
            return _collider;
        }
    }

    /// <summary>
    /// Home point for both the click-distance test and the return tween; subclasses may override
    /// it, and the base returns _originPos.
    /// </summary>
    protected virtual Vector3 OriginPos
    {
        get
        {
            return _originPos;
        }
    }

    public bool DragEnabled
    {
        get
        {
            return _dragEnabled;
        }
        set
        {
            _dragEnabled = value;
        }
    }

    public bool DragInProgress
    {
        get
        {
            return _dragInProgress;
        }
    }

    protected virtual void OnTargetPlace(U target)
    {
    }

    protected virtual void OnTargetPlaceFailed()
    {
        GoToOriginPos();
    }

    protected virtual void GoToOriginPosStart()
    {
    }

    protected virtual void GoToOriginPosEnd()
    {
        // If a new drag started while the return tween ran, the lifted z is kept.
        if (_dragInProgress) return;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, _originPos.z);
    }

    protected virtual void OnStartDrag()
    {
        // Example: origin z 0 and offset 10 give local z -10 while dragging.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, _originPos.z - _zOffsetOnStartDrag);
    }

    protected virtual void OnEndDrag()
    {
    }

    protected virtual void OnClick()
    {
        // A null or inactive target turns the click into a plain return home, and only when
        // dragging is enabled.
        if (_target == null || !_target.gameObject.activeSelf)
        {
            if (DragEnabled)
            {
                GoToOriginPos();
            }
            return;
        }
        if (_target.Compare(_id))
        {
            OnTargetPlace(_target);
        }
        else
        {
            OnTargetPlaceFailed();
            if (DragEnabled)
            {
                GoToOriginPos();
            }
        }
    }

    private void ButtonDown()
    {
        if (!_dragEnabled)
        {
            Debug.Log("drag restricted");
            return;
        }
        if (!_dragInProgress)
        {
            // The handler is added only when no drag is running, so each drag adds one
            // subscription.
            tk2dUIManager.Instance.OnInputUpdate += UpdateBtnPosition;
        }
        OnStartDrag();
        _dragInProgress = true;
        // Zero the offset first so CalculateNewPos gives the raw touch point. Example: item at
        // (2,1), touch at (1.5,1) gives offset (0.5,0,0).
        offset = Vector3.zero;
        Vector3 touchPoint = CalculateNewPos();
        offset = transform.position - touchPoint;
    }

    private void ButtonRelease()
    {
        // A drag already under way always ends, even if dragging was turned off meanwhile.
        if (!_dragEnabled && !_dragInProgress)
        {
            return;
        }
        if (_dragInProgress)
        {
            tk2dUIManager.Instance.OnInputUpdate -= UpdateBtnPosition;
        }
        _dragInProgress = false;
        OnEndDrag();
        // Only x and y count, because z is replaced by OriginPos.z. Example: origin (0,0) released
        // at (0.3,0.2) is 0.36 away, so it counts as a click.
        if (Vector3.Distance(OriginPos, new Vector3(transform.localPosition.x, transform.localPosition.y, OriginPos.z)) < 0.5f)
        {
            OnClick();
        }
        else if (!FindTarget())
        {
            OnTargetPlaceFailed();
        }
    }

    public void UpdateBtnPosition()
    {
        transform.position = CalculateNewPos();
    }

    protected virtual Vector3 CalculateNewPos()
    {
        Vector2 position = uiItem.Touch.position;
        Camera uiCamera = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
        // The depth is the item's z distance from the camera, so the world point lands in the
        // item's plane.
        return uiCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, transform.position.z - uiCamera.transform.position.z)) + offset;
    }

    protected virtual void GoToOriginPos()
    {
        GoToOriginPosStart();
        // Only x and y are tweened back over 0.5 s; z stays lifted until GoToOriginPosEnd runs on
        // completion.
        transform.DOLocalMove(new Vector3(OriginPos.x, OriginPos.y, transform.localPosition.z), 0.5f).OnComplete(delegate
        {
            GoToOriginPosEnd();
        });
    }

    protected bool FindTarget()
    {
        // A sphere of radius 0.5 is cast 500 units along +z on the layers in GetLayerMask. The
        // first hit whose U component accepts _id is used.
        foreach (RaycastHit hit in Physics.SphereCastAll(GetCastPoint(), 0.5f, Vector3.forward, 500, GetLayerMask()).ToList())
        {
            U target = hit.collider.GetComponent<U>();
            if (target != null && target.Compare(_id))
            {
                OnTargetPlace(target);
                return true;
            }
        }
        return false;
    }

    protected virtual int GetLayerMask()
    {
        // Bit 0 only, which is Unity's Default layer.
        return 1;
    }

    protected virtual Vector3 GetCastPoint()
    {
        return transform.position;
    }

    protected virtual void OnEnable()
    {
        // Without a uiItem no input events are wired, so the item can't be pressed.
        if (uiItem)
        {
            uiItem.OnDown += ButtonDown;
            uiItem.OnRelease += ButtonRelease;
        }
    }

    protected virtual void OnDisable()
    {
        if (uiItem)
        {
            uiItem.OnDown -= ButtonDown;
            uiItem.OnRelease -= ButtonRelease;
        }
        if (_dragInProgress)
        {
            // The handler is removed only when a manager instance exists.
            if(tk2dUIManager.Instance__NoCreate != null)
                tk2dUIManager.Instance.OnInputUpdate -= UpdateBtnPosition;
            _dragInProgress = false;
        }
    }

    private void Start()
    {
        // Runs once, so moving the item later doesn't change where it returns to.
        _originPos = transform.localPosition;
    }

    public void InterruptDrag()
    {
        if (_dragInProgress)
        {
            // Goes through the full release path, so the interrupted drag can still count as a
            // click or a drop.
            ButtonRelease();
        }
    }
}
