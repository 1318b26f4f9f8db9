/*
 * Turns touch press and release into a drag state: a press sets IsDrag and calls StartDrag, each
 * Update while dragging calls OnDrag, and a release clears the flag and calls EndDrag.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem), typeof(BoxCollider), typeof(tk2dUIDragItem))]
public abstract class AbstractDragItem : AbstractToucheObject
{
    protected tk2dUIDragItem _dragItem;

    private bool _isDragAvailable = true;
    private bool _isDrag;

    protected abstract void StartDrag();
    protected abstract void EndDrag();

    public virtual bool DragEnabled
    {
        get => _isDragAvailable;
        // Also switches the collider and the tk2dUIDragItem; it needs Awake to have run first,
        // since _dragItem is assigned there.
        set
        {
            _isDragAvailable = value;
            Collider.enabled = value;
            _dragItem.enabled = value;
        }
    }
    public bool IsDrag
    {
        get => _isDrag;
        protected set => _isDrag = value;
    }

    protected virtual void Awake()
    {
        // Runs the base Awake first so the tk2dUIItem and the child tween and drag components are
        // collected.
        base.Awake();
        _dragItem = transform.GetComponent<tk2dUIDragItem>();
    }

    protected override void Pressed()
    {
        _isDrag = true;
        StartDrag();
    }

    protected override void Action()
    {
    }

    protected override void Released()
    {
        _isDrag = false;
        EndDrag();
    }

    protected virtual void Update()
    {
        if (_isDrag)
        {
            OnDrag();
        }
    }

    protected virtual void OnDrag()
    {
    }
}
