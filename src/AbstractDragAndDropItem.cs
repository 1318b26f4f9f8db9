/*
 * Drop logic on top of AbstractDragItem. On release, dragging is turned off and a sphere cast
 * looks for a target accepting _id. A hit goes to OnTargetPlace. A miss tweens the item to
 * GetOriginPos over 0.5 s, plays the wrong-place hook and turns dragging back on when the tween
 * ends.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <typeparam name="T">Type of ID</typeparam>
/// <typeparam name="U">Type of target</typeparam>
public abstract class AbstractDragAndDropItem<T, U> : AbstractDragItem where U : AbstractDragAndDropTarget<T>
{
    protected abstract void OnTargetPlace(U target);

    protected virtual T _id
    {
        get
        {
            return default(T);
        }
    }

    protected override void StartDrag()
    {

    }

    protected override void EndDrag()
    {
        // After a successful drop DragEnabled stays false; only the return tween turns it back on.
        DragEnabled = false;
        if (!FindTarget())
        {
            GoToOriginPos();
            SoundWrongPlace();
        }
    }

    protected virtual void SoundWrongPlace()
    {

    }

    protected void GoToOriginPos()
    {
        GoToOriginPosStart();
        transform.DOLocalMove(GetOriginPos(), 0.5f).OnComplete(delegate
        {
            DragEnabled = true;
            GoToOriginPosEnd();
        });
    }

    protected virtual Vector3 GetOriginPos()
    {
        // Zero unless overridden, so subclasses normally supply the real home point.
        return Vector3.zero;
    }

    protected virtual bool FindTarget()
    {
        // No layer mask or distance is given here, unlike the click item's cast.
        foreach (RaycastHit hit in Physics.SphereCastAll(GetCastPoint(), 0.5f, Vector3.forward).ToList())
        {
            // A collider may carry several targets; the first that accepts _id is chosen.
            U target = hit.collider.GetComponents<U>().FirstOrDefault(a => a.Compare(_id));
            if (target != null)
            {
                OnTargetPlace(target);
                return true;
            }      
        }
        return false;
    }

    protected virtual Vector3 GetCastPoint()
    {
        return transform.position;
    }

    protected virtual void GoToOriginPosStart()
    {
    }

    protected virtual void GoToOriginPosEnd()
    {
    }
}
