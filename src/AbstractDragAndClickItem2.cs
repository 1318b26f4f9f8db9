/*
 * Tells a tap from a drag. A press marks a click and notes the time, and OnDrag cancels it once
 * the item moves 0.2 units from its origin or 0.8 seconds pass. A still-valid click goes straight
 * to GetTarget(); otherwise the base drop handling runs.
 */
using System;
using UnityEngine;

public abstract class AbstractDragAndClickItem2<T, U> : AbstractDragAndDropItem<T, U> 
    where U : AbstractDragAndDropTarget<T>
{
    private const float OffsetDistance = 0.2f;
    private const float OffsetTime = 0.8f;

    protected bool _isClick = false;

    private DateTime _startClickTime;

    protected abstract U GetTarget();

    protected override void StartDrag()
    {
        _isClick = true;
        _startClickTime = DateTime.Now;
    }

    protected override void OnDrag()
    {
        if (_isClick)
        {
            if (Vector3.Distance(transform.localPosition, GetOriginPos()) >= OffsetDistance ||
                (DateTime.Now - _startClickTime).TotalSeconds >= OffsetTime)
            {
                _isClick = false;
            }
        }
    }

    protected override void EndDrag()
    {
        U target = GetTarget();
        // GetTarget must return a non-null target whenever _isClick is still true, because Compare
        // is then called on it.
        if (_isClick && target.Compare(_id))
        {
            OnTargetPlace(target);
        }
        else
        {
            base.EndDrag();
        }
    }
}
