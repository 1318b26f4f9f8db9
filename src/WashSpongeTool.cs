/*
 * Makes the sponge scrub a target it overlaps. Entering the trigger of a Clear breakable with a
 * matching tool id sets it as CurrentBreakable and switches to InUse, which plays every particle
 * system, loops a bobbing animation and plays the sponge sound. Leaving the trigger while in use
 * drops the target and goes to InDrag; like Idle, InDrag stops the particles, settles the bob and
 * stops the sound. Each in-use frame deals deltaTime damage until the target's life is spent, then
 * the tool releases.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class WashSpongeTool : BaseFixingTool
{
    [SerializeField]
    private List<ParticleSystem> _particle;
    [SerializeField]
    private Transform _addParentForAnim;
    private Tween _rotationTween;
    private Sequence _animSequence;
    private Vector3 _startPos;
    private BaseFixingTool _spirit;
    protected override void ChangeState(ToolState newToolState)
    {
        base.ChangeState(newToolState);
        switch (newToolState)
        {
            case ToolState.Idle:
            case ToolState.InDrag:
                foreach (ParticleSystem particle in _particle)
                {
                    particle.Stop();
                }
                WorkStopAnim();
                _soundManager.StopSound(SoundKeyType.key, "s_heliWash_sponge");
                break;
            case ToolState.InUse:
                foreach (ParticleSystem particle in _particle)
                {
                    particle.Play();
                }
                WorkAnim();
                _soundManager.PlaySfx("s_heliWash_sponge");
                break;
        }
    }

    private void WorkAnim()
    {
        // Killing the old sequence first keeps two loops from driving the same transform. One
        // cycle goes up to 0.5, down to -0.5 and back to 0 over 0.4 s, and SetLoops(-1) repeats it
        // endlessly.
        _animSequence.Kill();
        _animSequence = DOTween.Sequence()
            .Append(_addParentForAnim.DOLocalMoveY(0.5f, 0.1f).SetEase(Ease.Linear))
            .Append(_addParentForAnim.DOLocalMoveY(-0.5f, 0.2f).SetEase(Ease.Linear))
            .Append(_addParentForAnim.DOLocalMoveY(0f, 0.1f).SetEase(Ease.Linear))
            .SetLoops(-1);
    }
    private void WorkStopAnim()
    {
        _animSequence.Kill();
        // Replaces the loop with a single 0.1 s move back to 0, so the sponge rests centered.
        _animSequence = DOTween.Sequence()
            .Append(_addParentForAnim.DOLocalMoveY(0f, 0.1f));
    }

    protected override void GoToStartPosition()
    {
        GoToOriginPosition();
        transform.DOScale(IconSize, MovingDelay);
        Sprite.transform.DOLocalRotate(V3Zero, MovingDelay);
    }

    protected override void Update()
    {
        base.Update();
        if (ToolState == ToolState.InUse && CurrentBreakable != null)
        {
            CurrentBreakable.Damage(Time.deltaTime);
            if (CurrentBreakable.CurrentLifePoints <= 0)
            {
                // An extra ten frames of damage push the target into its zero-life branch before
                // the tool releases.
                CurrentBreakable.Damage(Time.deltaTime * 10);
                "Released".LogEditor(Color.cyan);
                SetColliderState(false);
                Release();
            }
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        BaseBreakable breakable = other.gameObject.GetComponent<BaseBreakable>();
        if (breakable == null || breakable.FixingToolId != this.ToolId)
        {
            return;
        }
        if (breakable.State == BreakState.Clear)
        {
            this.CurrentBreakable = breakable;
            ChangeState(ToolState.InUse);
        }
    }
    protected override void OnTriggerExit(Collider other)
    {
        // Only exits during use matter, and any collider's exit clears the target, not just the
        // current target's exit.
        if (ToolState != ToolState.InUse)
        {
            return;
        }
        this.CurrentBreakable = null;
        ChangeState(ToolState.InDrag);
    }
    protected override void Released()
    {
        Sprite.DOLocalMove(V3Zero, MovingDelay);
        IsHold = false;
        ChangeState(ToolState.Idle);
    }
    public override void ShowTutorial(float showTime)
    {
        // The faded clone has its collider off; it slides to the controller's X and Y while
        // scaling to the hold size over showTime, then destroys itself.
        var spirit = _spirit = Instantiate(this);
        _spirit.transform.position = transform.position;
        _spirit.transform.SetZ(_spirit.transform.position.z - 1);
        _spirit.transform.localScale = transform.localScale;
        _spirit.SetColliderState(false);
        foreach (SVGImporter.SVGRenderer renderer in _spirit.SvgRenderers)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, renderer.color.a > 0.1f ? 0.4f : 0f);
        }
        _spirit.transform.DOMove(new Vector3(FixingController.transform.position.x, FixingController.transform.position.y, _spirit.transform.position.z), showTime).OnComplete(() => { Destroy(spirit.gameObject); });
        _spirit.transform.DOScale(HoldSize, showTime);
    }

    public override void HideTutorial()
    {
        if (_spirit != null)
        {
            Destroy(_spirit.gameObject);
        }
    }
}
