/*
 * Pressing it advances the cycle controller to its next action, while its scale pulses toward 0.95
 * forever.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

public class BigButtonPlay : AbstractButton
{
    [Inject]
    private readonly CycleController _cycleController;

    protected override void ButtonAction()
    {
        _cycleController.PlayNextAction();
    }

    private void Start()
    {
        transform.DOScale(0.95f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }
}
