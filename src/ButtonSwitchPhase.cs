/*
 * Steps the assembly phase forward or back by _power through PhaseController.SwitchPhase. It
 * starts off-screen at minus twice its placed X. After a slot sets a detail or the phase switches,
 * it waits 0.4 s and then slides in or out depending on whether a step in its direction is
 * allowed. When construction ends, it shrinks and destroys itself.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class ButtonSwitchPhase : AbstractButton
{
    [SerializeField] private PhaseController _phaseController;
    /// <summary>
    /// Step passed to SwitchPhase: 1 moves forward, -1 moves back; 0 would leave the phase
    /// unchanged.
    /// </summary>
    [Range(-1, 1)]
    [SerializeField] private int _power;
    private float _startPosX;
    private bool _state;

    protected override void ButtonAction()
    {
        _phaseController.SwitchPhase(_power);
        // Clicks are blocked for 1 s; the switch also starts SetDetailHandler, which re-enables
        // the collider after sliding.
        SetColliderState(false);
        Invoke(nameof(SetColliderStateYield), 1f);
    }

    private void SetColliderStateYield()
    {
        SetColliderState(true);
    }

    protected override void Awake()
    {
        base.Awake();
        _startPosX = this.transform.localPosition.x;
        this.transform.localPosition = new Vector3(
            -_startPosX * 2f,
            this.transform.localPosition.y,
            this.transform.localPosition.z
        );
        
        // Listens to each slot directly, so it reacts to a drop without the controller's 0.1 s
        // delay.
        foreach (var slot in _phaseController.Slots)
            slot.OnSetDetail += SetDetailHandler;

        _phaseController.OnSwitchPhase += SetDetailHandler;
        _phaseController.OnEndConstruct += OnEndConstructHandler;
    }

    private void OnEndConstructHandler()
    {
        SetColliderState(false);
        this.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() => Destroy(gameObject));
    }

    private void SetDetailHandler()
    {
        SetColliderState(false);
        Invoke(nameof(SetDetailHandlerYield), 0.4f);
    }

    private void SetDetailHandlerYield()
    {
        if (_power == 1)
        {
            // Forward needs the next index to stay at or below name count minus 3 and the current
            // phase's detail node to have a child. With 8 names, index 4 can go forward to 5, but
            // index 5 can't, which leaves the finish button.
            SetActive((int)_phaseController.CurrentPhase + _power <= Enum.GetNames(typeof(HeliPartId)).ToList().Count - 3 && _phaseController.HeliCarkas.GetDetailNode(_phaseController.CurrentPhase).childCount > 0);
        }
        else
        {
            // Backward is offered from any phase above index 0.
            SetActive((int)_phaseController.CurrentPhase + _power >= 0);
        }
    }

    private void SetActive(bool state)
    {
        _state = state;
        SetColliderState(false);
        this.transform.DOLocalMoveX(state ? _startPosX : -_startPosX * 2f, 0.3f)
            .OnComplete(() =>
        {
            // Unlike the finish button, the collider comes back as soon as the slide ends.
            SetColliderState(true);
        });
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _phaseController.OnSwitchPhase -= SetDetailHandler;
        _phaseController.OnEndConstruct -= OnEndConstructHandler;
        foreach (var slot in _phaseController.Slots)
            slot.OnSetDetail -= SetDetailHandler;
    }
}
