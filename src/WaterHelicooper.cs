/*
 * Handles a water layer that starts invisible at full life. Negative damage wets it by setting the
 * sprite alpha to 1 plus the value, so -0.25 gives 0.75. Positive damage counts only from the air
 * blower, lowering life and setting alpha to life over max. Once life is 0.2 or below, the next
 * blow disables the collider, schedules the next phase after 0.3 s and hides the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterHelicooper : BaseBreakable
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
        foreach (SVGImporter.SVGRenderer renderer in _sprite)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0);
        }
    }

    public override void Damage(float damagePoints)
    {
        if (damagePoints < 0)
        {
            Wetting(damagePoints);
            return;
        }
        if (FixingToolId == ToolId.AirBlower)
        {
            Drying(damagePoints);
        }
        
    }

    private void Wetting(float windPower)
    {
        $"Water, windPower = {windPower}".LogEditor(Color.cyan);
        foreach (SVGImporter.SVGRenderer renderer in _sprite)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 1 + windPower);
        }
    }
    
    private void Drying(float windPower)
    {
        // The 0.2 threshold ends drying while a faint sprite alpha still remains, e.g. life 0.2 of
        // a max 1 leaves alpha 0.2.
        if (CurrentLifePoints > 0.2f)
        {
            CurrentLifePoints -= windPower;
            foreach (SVGImporter.SVGRenderer renderer in _sprite)
            {
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, CurrentLifePoints / _maxlifePoints);
            }
        }
        else
        {
            SetColliderState(false);
            Invoke(nameof(NextPhaseYield), 0.3f);
            gameObject.SetActive(false);
        }
    }

    private void NextPhaseYield()
    {
        (FixingController as HeliWashController).NextPhase();
    }
}
