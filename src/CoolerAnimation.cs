/*
 * Adds Animator triggers on top of the base break sound. On breaking, it waits up to 1 s and plays
 * at a random speed from 0.5 to 3, so coolers broken together start and run out of step. Fixed and
 * idle fire their own triggers.
 */
using System.Collections;
using UnityEngine;

public class CoolerAnimation : AbstractRadioComponentAnimation
{
    private const string TriggerBroken = "broken";
    private const string TriggerFixed = "fixed";
    private const string TriggerIdle = "idle";
    [SerializeField] private Animator _animator;

    protected override void SetBrokenAnim()
    {
        base.SetBrokenAnim();
        StartCoroutine(ShowAnim());
    }

    private IEnumerator ShowAnim()
    {
        yield return new WaitForSeconds(Random.Range(0f, 1f));
        _animator.SetFloat("speed", Random.Range(0.5f, 3f));
        _animator.SetTrigger(TriggerBroken);
    }

    protected override void SetFixedAnim()
    {
        base.SetFixedAnim();
        _animator.SetTrigger(TriggerFixed);
    }

    protected override void SetIdleAnim()
    {
        base.SetIdleAnim();
        _animator.SetTrigger(TriggerIdle);
    }
}
