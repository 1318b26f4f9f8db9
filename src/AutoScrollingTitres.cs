/*
 * Each enable scrolls a tk2d scrollable area linearly from value 0 to 1 over _delay seconds after
 * a half-second wait, and a press on its background stops that scroll.
 */
using DG.Tweening;
using UnityEngine;

public class AutoScrollingTitres : MonoBehaviour
{
    [SerializeField] private tk2dUIScrollableArea _scroll;

    [SerializeField] private float _delay = 3f;
    private Tween _titres;

    private void OnEnable()
    {
        // Killing any earlier tween first keeps two tweens from driving Value at once.
        _titres?.Kill();
        _scroll.Value = 0f;

        _titres = DOTween.To(() => _scroll.Value, (newValue) => _scroll.Value = newValue, 1f, _delay)
            .SetEase(Ease.Linear).SetDelay(0.5f);

        // The handler unsubscribes itself after one press, so only the first press per enable
        // counts.
        _scroll.backgroundUIItem.OnDown += ScrollOnDownHandler;
    }

    private void ScrollOnDownHandler()
    {
        _titres?.Kill();

        _scroll.backgroundUIItem.OnDown -= ScrollOnDownHandler;
    }

    private void OnDisable()
    {
        _titres?.Kill();
        _scroll.backgroundUIItem.OnDown -= ScrollOnDownHandler;
    }
}
