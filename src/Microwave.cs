/*
 * Adds a strobing colour effect to the microwave's SVG number display in the broken state. The
 * numbers start blue and DOTween steps one colour channel per 0.2 s tween, each tween's completion
 * calling the next step, until the object is disabled.
 */
using DG.Tweening;
using SVGImporter;
using UnityEngine;
using Zenject;

public class Microwave : BaseAppliance
{
    #region Injects

    [Inject] private readonly CycleController _cycleController;

    #endregion
    
    [SerializeField] private SVGRenderer _svgNumbers;
    /// <summary>
    /// Starts at 1, so the first step after ShowBreakState is tick 2, fading blue to 0.
    /// </summary>
    private int _tick = 1;
    private bool _isDestroyed;
    private float _delay = 0.2f;

    protected override void ShowBreakState()
    {
        base.ShowBreakState();
        _svgNumbers.color = new Color(0, 0, 1, 1);
        MudStrobeDisplayLoop();
    }

    private void MudStrobeDisplayLoop()
    {
        if (_isDestroyed)
            return;

        _tick++;
        // Ticks run 1 to 5 and wrap; starting from black, ticks 1 to 5 give green, green, yellow,
        // red, then black again.
        if (_tick > 5)
            _tick = 1;

        switch (_tick)
        {
            case 1:
                ChangeG(1);
                break;
            case 2:
                ChangeB(0);
                break;
            case 3:
                ChangeR(1);
                break;
            case 4:
                ChangeG(0);
                break;
            case 5:
                ChangeR(0);
                break;
        }
    }

    private void ChangeR(float newValue)
    {
        DOTween.To(() => _svgNumbers.color.r, newC => _svgNumbers.color = new Color(newC, _svgNumbers.color.g, _svgNumbers.color.b, _svgNumbers.color.a), newValue, _delay)
            .OnComplete(MudStrobeDisplayLoop);
    }
    
    private void ChangeG(float newValue)
    {
        DOTween.To(() => _svgNumbers.color.g, newC => _svgNumbers.color = new Color(_svgNumbers.color.r, newC, _svgNumbers.color.b, _svgNumbers.color.a), newValue, _delay)
            .OnComplete(MudStrobeDisplayLoop);
    }
    
    private void ChangeB(float newValue)
    {
        DOTween.To(() => _svgNumbers.color.b, newC => _svgNumbers.color = new Color(_svgNumbers.color.r, _svgNumbers.color.g, newC, _svgNumbers.color.a), newValue, _delay)
            .OnComplete(MudStrobeDisplayLoop);
    }

    private void OnDisable()
    {
        // Once set the flag stays true, so the loop ends after the running tween completes and
        // does not restart if the object is re-enabled.
        _isDestroyed = true;
    }
}
