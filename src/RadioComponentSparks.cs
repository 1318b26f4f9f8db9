/*
 * Adds a spark effect to the base break sound: sparks play when broken and stop when idle.
 */
using UnityEngine;

public class RadioComponentSparks : AbstractRadioComponentAnimation
{
    [SerializeField] private ParticleSystem _sparks;

    protected override void SetBrokenAnim()
    {
        base.SetBrokenAnim();

        _sparks.Play();
    }

    protected override void SetIdleAnim()
    {
        base.SetIdleAnim();
        _sparks.Stop();
    }
}
