/*
 * Turns break-state changes of one breakable part into sound and, through subclass overrides, into
 * visuals. While enabled it listens to the part's OnChangeBreakState and sends each state to one
 * of three virtual hooks. The base broken hook starts the break sound after a short random delay.
 * The fixed and idle hooks stop that sound by the same per-object tag.
 */
using System.Collections;
using UnityEngine;
using Zenject;

public abstract class AbstractRadioComponentAnimation : MonoBehaviour
{
    [Inject] protected readonly SoundManager _soundManager;

    [SerializeField] protected string _breakSfx = "s_sparkles";

    [SerializeField] private BaseBreakable _detail;
    /// <summary>
    /// Appending the object name gives each part its own tag. For example, "s_sparkles" on "Cooler"
    /// becomes "s_sparklesCooler", so stopping one part's sound leaves the others playing.
    /// </summary>
    protected string _breakSfxTag => _breakSfx + transform.name;

    private void OnEnable()
    {
        // Only enabled components follow the part; a state change made while this is disabled is
        // not replayed on enable.
        _detail.OnChangeBreakState += SetState;
    }

    private void OnDisable()
    {
        _detail.OnChangeBreakState -= SetState;
    }

    protected virtual void SetState(BreakState state)
    {
        // Fixed and Dirty share the fixed hook; Installed, Stolen and Installion share the idle
        // hook. Any state not listed does nothing.
        switch (state)
        {
            case BreakState.Fixed:
                SetFixedAnim();
                break;
            case BreakState.Installed:
                SetIdleAnim();
                break;
            case BreakState.Stolen:
                SetIdleAnim();
                break;
            case BreakState.Broken:
                SetBrokenAnim();
                break;
            case BreakState.Dirty:
                SetFixedAnim();
                break;
            case BreakState.Installion:
                SetIdleAnim();
                break;
        }
    }

    protected virtual void SetFixedAnim()
    {
        _soundManager.StopSound(SoundKeyType.tag, _breakSfxTag, 0.2f);
    }

    protected virtual void SetIdleAnim()
    {
        _soundManager.StopSound(SoundKeyType.tag, _breakSfxTag, 0.2f);
    }

    protected virtual void SetBrokenAnim()
    {
        StartCoroutine(PlaySfx());
    }

    private IEnumerator PlaySfx()
    {
        yield return new WaitForSeconds(Random.Range(0f, 0.3f));
        // A part fixed or taken out during the delay has already stopped its sound.
        if (_detail.State != BreakState.Broken)
            yield break;
        _soundManager.PlaySfx(_breakSfx, _breakSfxTag, null, true, false);
        _soundManager.ChangeSoundVolume(SoundKeyType.tag, _breakSfxTag, 0.2f, 0f);
    }
}
