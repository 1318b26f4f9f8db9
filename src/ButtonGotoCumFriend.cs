/*
 * Button that ends construction through PhaseController.GotoCumFriend. It starts off-screen at
 * minus twice its placed X. After a detail is set or the phase switches, it waits 0.4 s and then
 * slides in or out. It shows only while the current phase is among the last three part ids and the
 * carcass already has a detail for that phase. When construction ends, it shrinks and destroys
 * itself.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class ButtonGotoCumFriend : AbstractButton
{
    [SerializeField] private PhaseController _phaseController;

    private float _startPosX;
    private bool _state;

    protected override void ButtonAction()
    {
        _phaseController.GotoCumFriend();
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

        // The controller's OnSetDetail fires 0.1 s after a slot's drop, so this button reacts
        // later than the phase buttons, which listen to the slots directly.
        _phaseController.OnSetDetail += SetDetailHandler;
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
        // The collider stays off during the 0.4 s wait and the slide, blocking clicks while the
        // state is undecided.
        Invoke(nameof(SetDetailHandlerYield), 0.4f);
    }
    
    private void SetColliderStateYield()
    {
        SetColliderState(true);
    }

    private void SetDetailHandlerYield()
    {
        // With HeliPartId values running 0 to 7 (8 names), index + 1 > 5 holds for phases 5, 6 and
        // 7. ButtonSwitchPhase's forward check fails for exactly those phases.
        SetActive((int)_phaseController.CurrentPhase + 1 > Enum.GetNames(typeof(HeliPartId)).ToList().Count - 3 && _phaseController.HeliCarkas.GetDetailNode(_phaseController.CurrentPhase).childCount > 0);
    }

    private void SetActive(bool state)
    {
        _state = state;
        SetColliderState(false);
        this.transform.DOLocalMoveX(state ? _startPosX : -_startPosX * 2f, 0.3f)
            .OnComplete(() =>
            {
                // The collider is re-enabled 0.5 s after the slide in both directions.
                Invoke(nameof(SetColliderStateYield), 0.5f);
            });
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _phaseController.OnSetDetail -= SetDetailHandler;
        _phaseController.OnSwitchPhase -= SetDetailHandler;
        _phaseController.OnEndConstruct -= OnEndConstructHandler;
    }
}
