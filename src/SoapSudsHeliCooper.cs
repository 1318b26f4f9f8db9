/*
 * Handles a soap layer that starts clear, frozen and at full life. Only Soap-tool damage counts,
 * and each hit lowers life while raising the sprite alpha toward 1. Once life is at or below zero,
 * the next hit disables the collider and asks the wash controller for the next phase after 0.5 s.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class SoapSudsHeliCooper : BaseBreakable
{
    [SerializeField]
    private float _maxlifePoints;

    [SerializeField]
    private List<SVGImporter.SVGRenderer> _sprite;

    protected override void Awake()
    {
        base.Awake();
        SetState(BreakState.Clear);
        IsFreeze = true;
        CurrentLifePoints = _maxlifePoints;
    }

    public override void Damage(float damagePoints)
    {
        if (FixingToolId == ToolId.Soap)
        {
            AddSoap(damagePoints);
        }
    }

    private void AddSoap(float soapPower)
    {
        if (CurrentLifePoints > 0)
        {
            CurrentLifePoints -= soapPower;
            foreach (SVGImporter.SVGRenderer renderer in _sprite)
            {
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, (_maxlifePoints - CurrentLifePoints) / _maxlifePoints);
            }
        }
        else
        {
            Invoke(nameof(NextPhaseYield), 0.5f);
            SetColliderState(false);
        }
    }

    private void NextPhaseYield()
    {
        (FixingController as HeliWashController).NextPhase();
    }
}
