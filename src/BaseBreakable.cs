/*
 * Draggable part that carries a break state and announces changes through OnChangeBreakState,
 * which animation components listen to. Fixed() raises the event at once, turns off the collider
 * and asks the fixing controller to refresh, so Init must have supplied that controller first.
 * SetState, used by subclasses, stores the state at once but raises the event 0.1 s later. Damage
 * does nothing unless a subclass overrides it.
 */
using System;
using UnityEngine;

public class BaseBreakable : DragItem
{
    [SerializeField] protected BreakableTypeId BreakableType;

    [SerializeField] public ToolId FixingToolId;

    [SerializeField] private BreakState _state;
    [SerializeField] public Transform InteractivePoint;
    public float CurrentLifePoints;

    protected FixingPlateController FixingController;

    public event Action<BreakState> OnChangeBreakState;

    public BreakState State => _state;

    public void Init(Camera newCamera, FixingPlateController fixingController)
    {
        base.Init(newCamera);
        FixingController = fixingController;
        StringExtensions.LogEditor(name + "  " + FixingController, Color.black);
    }

    public void Fixed()
    {
        _state = BreakState.Fixed;
        OnChangeBreakStateHandler();
        SetColliderState(false);
        FixingController.RefreshState();
    }

    public virtual void Damage(float damagePoints)
    {
    }

    protected virtual void OnChangeBreakStateHandler()
    {
        OnChangeBreakState?.Invoke(State);
    }

    protected void SetState(BreakState state)
    {
        _state = state;
        // The delayed handler reads State when it fires. Two changes within 0.1 s therefore raise
        // the event twice, both times with the later state.
        Invoke(nameof(OnChangeBreakStateHandler), 0.1f);
    }
}
