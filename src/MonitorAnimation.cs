/*
 * Adds sparks and a blinking number display to the base break sound. Broken plays the sparks and
 * idle stops them. Fixed starts a coroutine that lights the numbers for 1 s, dims them for 1 s and
 * then restarts itself, so the display keeps blinking every 2 s.
 */
using System.Collections;
using SVGImporter;
using UnityEngine;

public class MonitorAnimation : AbstractRadioComponentAnimation
{
    private readonly Color _colorOff = new Color(0.2f, 0.28f, 0.16f, 1f);
    private readonly Color _colorOn = new Color(0.4f, 0.6f, 0.4f, 1f);
    [SerializeField] private ParticleSystem _sparks;
    [SerializeField] private SVGRenderer _numbers;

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

    protected override void SetFixedAnim()
    {
        base.SetFixedAnim();
        StartCoroutine(ShowNumbersAnimation());
    }

    private IEnumerator ShowNumbersAnimation()
    {
        yield return new WaitForSeconds(1f);
        _numbers.color = _colorOn;
        yield return new WaitForSeconds(1f);
        _numbers.color = _colorOff;
        // Each pass starts a fresh coroutine instead of looping, and the chain ends only when
        // coroutines on this object stop.
        StartCoroutine(ShowNumbersAnimation());
    }
}
