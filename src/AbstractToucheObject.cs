/*
 * Subscribes to the tk2dUIItem events only while the component is enabled and forwards them to the
 * abstract hooks that subclasses implement. Awake finds the item before OnEnable subscribes, as
 * Unity runs Awake first. SetAvailability changes the gate flag and also switches every child
 * tween and drag component collected in Awake. _isPressed is true between an accepted down event
 * and its release.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Routes tk2dUIItem down, click and release to Pressed, Action and Released, each gated by
/// _availability.
/// </summary>
[RequireComponent(typeof(tk2dUIItem), typeof(BoxCollider))]
public abstract class AbstractToucheObject : MonoBehaviour
{
    private List<tk2dUITweenItem> _tweenItems = new List<tk2dUITweenItem>();
    private List<tk2dUIDragItem> _dragItems = new List<tk2dUIDragItem>();

    protected bool _availability = true;
    protected tk2dUIItem _uiItem;

    protected bool _isPressed;

    private Collider _collider;

    protected Collider Collider
    {
        get
        {
            // Fetched lazily, so the property works even when it is called before Awake.
            if (_collider == null)
            {
                _collider = GetComponent<Collider>();
            }

            return _collider;
        }
    }

    public void SetColliderState(bool state)
    {
        Collider.enabled = state;
    }

    protected virtual void Awake()
    {
        _tweenItems = GetComponentsInChildren<tk2dUITweenItem>().ToList();
        _dragItems = GetComponentsInChildren<tk2dUIDragItem>().ToList();
        _uiItem = GetComponent<tk2dUIItem>();
    }

    public void SetAvailability(bool state)
    {
        _availability = state;
        // Only components found at Awake are affected; children added later are not in these
        // lists.
        _tweenItems.ForEach(a => a.enabled = state);
        _dragItems.ForEach(a => a.enabled = state);
    }

    protected virtual void OnEnable()
    {
        if (_uiItem != null)
        {
            _uiItem.OnDown += OnDownEvent;
            _uiItem.OnClick += OnUpEvent;
            _uiItem.OnRelease += OnReleaseEvent;
        }
    }

    protected virtual void OnDisable()
    {
        if (_uiItem != null)
        {
            _uiItem.OnDown -= OnDownEvent;
            _uiItem.OnClick -= OnUpEvent;
            _uiItem.OnRelease -= OnReleaseEvent;
        }
    }

    private void OnDownEvent()
    {
        // All three events are dropped while unavailable, so if availability is turned off between
        // down and release, _isPressed stays true.
        if (!_availability) { return; }

        // Pressed runs before _isPressed becomes true, so an override still reads false.
        Pressed();
        _isPressed = true;
    }

    private void OnUpEvent()
    {
        if (!_availability) { return; }

        Action();
    }

    private void OnReleaseEvent()
    {
        if (!_availability) { return; }

        Released();
        _isPressed = false;
    }

    protected abstract void Pressed();
    protected abstract void Action();
    protected abstract void Released();
}
