/*
 * Dirt overlay that starts Dirty and frozen in place. Each Damage call lowers its life points and
 * fades the sprite in proportion. Once the points are at or below 0.2, the next call marks it
 * fixed and hides it.
 */
using UnityEngine;

public class DirtBreakable : BaseBreakable
{
    [SerializeField] private float _maxlifePoints;
    [SerializeField] private SpriteRenderer _sprite;

    protected override void Awake()
    {
        base.Awake();
        SetState(BreakState.Dirty);
        IsFreeze = true;
        CurrentLifePoints = _maxlifePoints;
    }

    public override void Damage(float damagePoints)
    {
        // With max 1 and damage 0.3 the points go 1, 0.7, 0.4 and then 0.1, at alpha 0.1. The
        // fourth call then fixes it.
        if (CurrentLifePoints > 0.2f)
        {
            CurrentLifePoints -= damagePoints;
            _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b,
                CurrentLifePoints / _maxlifePoints);
        }
        else
        {
            Fixed();
            gameObject.SetActive(false);
        }
    }
}
