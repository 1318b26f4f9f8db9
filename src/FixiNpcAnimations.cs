/*
 * Drives the garage helper character during construction. On enable it picks one of two NPCs at
 * random, hides the other and subscribes to the phase controller's events. Each phase switch makes
 * the chosen NPC speak: Simka always hops to another preset spot, and Nolik either hops or plays a
 * pointing animation. Ending construction fires the NPC's Active trigger. A hop has two steps: the
 * Active trigger fires at once, and half a second later a delayed call snaps the root to the
 * stored _targetPosition and fires Back, so that field is shared between the two calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class FixiNpcAnimations : MonoBehaviour
{
    [SerializeField]
    private PhaseController _phaseController;

    [SerializeField]
    private Npc2D _noLick;

    [SerializeField]
    private Npc2D _simka;

    [SerializeField]
    private Transform _noLickRoot;
    
    [SerializeField]
    private Transform _simkaRoot;

    [SerializeField]
    private List<Transform> _nolickPositions;

    [SerializeField]
    private List<Transform> _simkaPositions;

    Transform _nolikLastPosition;
    Transform _simkaLastPosition;

    private bool _nolikFreeze = false;
    private bool _simkaFreeze = false;
    private bool _lastActionIsSimka = false;

    private Transform _targetPosition;

    private Npc2D _currentNpc;
    
    private Transform _lastPosition;

    private void OnEnable()
    {
        // Picks one of the two NPCs at random each time the object is enabled; the other is hidden.
        _currentNpc = Random.RandomRange(0, 2) == 0 ? _noLick : _simka;
        (_currentNpc == _noLick ? _simka : _noLick).gameObject.SetActive(false);
        _currentNpc.gameObject.SetActive(true);

        // Starts each NPC at its first preset spot, so the first hop goes somewhere else; indexing
        // throws if either position list is empty.
        _nolikLastPosition =_nolickPositions[0];
        _simkaLastPosition = _simkaPositions[0];
        // Without a phase controller the NPC is still chosen and shown but never reacts to events;
        // OnDisable skips unsubscribing in the same case.
        if (_phaseController == null)
        {
            return;
        }

        // Subscribing here and unsubscribing in OnDisable keeps handlers from stacking up when the
        // object is enabled more than once.
        _phaseController.OnSetDetail += SetDetailHandler;
        _phaseController.OnSwitchPhase += SwitchPhaseHandler;
        _phaseController.OnEndConstruct += EndConstructHandler;
    }

    private void EndConstructHandler()
    {
        _currentNpc.Animator.SetTrigger("Active");
    }

    private void SwitchPhaseHandler()
    {
        Action();
    }

    private void OnDisable()
    {
        if (_phaseController == null)
        {
            return;
        }
        _phaseController.OnSetDetail -= SetDetailHandler;
        _phaseController.OnSwitchPhase -= SwitchPhaseHandler;
        _phaseController.OnEndConstruct -= EndConstructHandler;
    }

    private void SetDetailHandler()
    {
        Invoke(nameof(SetHandlerYield),0.25f);
    }

    private void SetHandlerYield()
    {
    }


    public void Action()
    {
        "Action".LogEditor(Color.magenta);

        // The branch is chosen by whichever NPC OnEnable activated, not by which NPC acted last.
        if (_currentNpc == _simka)
        {
            _simka.Say();
            SimkaAction();
        }
        else
        {
            _noLick.Say();

            // Nolik either moves to a new spot or points, with equal odds.
            if(Random.Range(0,2) == 0)
            {
                NolikAction();
            }
            else
            {
                NolikPointedFinger();
            }
        }
    }

    private void SimkaAction()
    {
        _simka.Animator.SetTrigger("Active");

        // Filters out the current spot so Simka always moves to a different one; this needs at
        // least two positions.
        _simkaLastPosition = _simkaPositions.Where(a => a != _simkaLastPosition).ToList().GetRandomItem();

        _targetPosition = _simkaLastPosition;
        // The root is reparented at once, but its world position only changes in SimkaShowYield.
        _simkaRoot.parent = _simkaLastPosition;

        // The jump happens 0.5 s after the Active trigger fires and reads the shared
        // _targetPosition at that moment.
        Invoke(nameof(SimkaShowYield), 0.5f);
    }
    private void SimkaShowYield()
    {
        _simkaRoot.transform.position = _targetPosition.position;
        _simkaRoot.SetLocalX(+Math.Abs(_simkaRoot.localScale.x));
        _simkaRoot.localScale = Vector3.one;
        _simka.Animator.SetTrigger("Back");
    }

    private void NolikAction()
    {
        _noLick.Animator.SetTrigger("Active");

        // Excludes the current spot so Nolik always moves; needs at least two positions.
        _nolikLastPosition =  _nolickPositions.Where(a => a != _nolikLastPosition).ToList().GetRandomItem();

        _targetPosition = _nolikLastPosition;
        // The root is reparented now and moved half a second later in NolikShowYield, in the same
        // way as Simka.
        _noLickRoot.parent = _nolikLastPosition;

        Invoke(nameof(NolikShowYield), 0.5f);
    }



    private void NolikShowYield()
    {
        _noLickRoot.transform.position = _targetPosition.position;
        _noLickRoot.localScale = Vector3.one;
        _noLick.Animator.SetTrigger("Back");
    }

    private void NolikPointedFinger()
    {
        _noLick.Animator.SetTrigger("ActionHand_"+Random.RandomRange(1, 2));
    }
}
