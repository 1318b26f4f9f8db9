/*
 * Drives a washer tool that follows the pointer while held and damages the nearest BaseBreakable
 * hit by a forward ray each frame. The frame's hit result, the trigger callbacks and Released all
 * go through ChangeState. ChangeState switches the water collider, the sound and a splash
 * animation made of looping tweens, particles and fading water sprites. A tutorial clone gets
 * _isSpirit, which makes both ChangeState and Update return at once, so the clone only plays its
 * glide-and-destroy tweens.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class KercherTool : BaseFixingTool
{
    [SerializeField] private BoxCollider _waterCollider;

    [SerializeField] private Transform _splashRoot;

    [SerializeField] private Transform _splash;

    [SerializeField] private List<ParticleSystem> _splashParticles = new List<ParticleSystem>();

    [SerializeField] private List<SpriteRenderer> _water = new List<SpriteRenderer>();

    /// <summary>
    /// This field is private and not serialized, so Instantiate leaves it false on a new clone
    /// until ShowTutorial sets it.
    /// </summary>
    private bool _isSpirit;

    private BaseFixingTool _spirit;

    /// <summary>
    /// These are the renderers faded on the tutorial clone; this file does not use SvgRenderers for
    /// that.
    /// </summary>
    [SerializeField] private List<SpriteRenderer> _sprites;

    public BoxCollider WaterCollider => _waterCollider;

    protected override void ChangeState(ToolState newToolState)
    {
        if (_isSpirit) return;

        if (ToolState == newToolState) return;

        base.ChangeState(newToolState);

        // Idle does not touch _waterCollider, so it is switched off only by passing through
        // InDrag.
        switch (newToolState)
        {
            case ToolState.InUse:
                _waterCollider.enabled = true;
                _soundManager.PlaySfx("s_actionObstacle_tool_kerher", "", null, true, false);
                WorkAnim();
                break;

            case ToolState.InDrag:
                _waterCollider.enabled = false;
                WorkStopAnim();
                _soundManager.StopSound(SoundKeyType.key, "s_actionObstacle_tool_kerher", 0f);
                break;

            case ToolState.Idle:
                WorkStopAnim();
                _soundManager.StopSound(SoundKeyType.key, "s_actionObstacle_tool_kerher", 0f);
                break;
        }
    }

    private void WorkAnim()
    {
        // Both transforms run infinite loops, so they are killed first to keep calls from stacking
        // loops.
        _splashRoot.DOKill();
        _splash.DOKill();

        _splashRoot.DOScale(Vector3.one, 0.2f);

        _splashParticles.ForEach(a => a.Play());

        // LocalAxisAdd adds -360 degrees every 0.5 seconds from the current angle, so the spin
        // resumes wherever a killed loop stopped.
        _splash.DOLocalRotate(Vector3.forward * -360, 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        // With Yoyo the splash grows to 1.2 in 0.1 seconds and returns in the next 0.1, a 0.2
        // second pulse.
        _splash.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

        _water.ForEach(a => a.SetAlpha(1, 0.1f, null));
    }

    private void WorkStopAnim()
    {
        // Killing freezes the splash at its current angle and scale; the shrinking root then hides
        // it.
        _splash.DOKill();
        _splashRoot.DOKill();

        _splashParticles.ForEach(a => a.Stop());

        _splashRoot.DOScale(Vector3.zero, 0.2f);

        // The 0.1 second delay keeps the water visible while the root starts shrinking, then fades
        // it over another 0.1 seconds.
        _water.ForEach(a => a.SetAlpha(0, 0.1f, null).SetDelay(0.1f));
    }

    protected override void Update()
    {
        // Tutorial clones never follow the pointer, raycast or deal damage.
        if (_isSpirit) return;

        if (ToolState == ToolState.Idle) return;

        if (IsHold && !IsFreeze)
        {
            if (Camera != null)
            {
                var pointer = Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.transform.position.z));

                transform.position = new Vector3(pointer.x, pointer.y, transform.position.z);
            }
        }

        // Hits are sorted because RaycastAll does not order them, and only the nearest one is
        // used.
        var hits = Physics.RaycastAll(InteractivPoint.position, Vector3.forward, 200).OrderBy(h => h.distance).ToList();

        if (hits == null || hits.Count == 0)
        {
            ChangeState(ToolState.InDrag);

            return;
        }

        CurrentBreakable = hits[0].collider.GetComponent<BaseBreakable>();

        if (CurrentBreakable == null)
        {
            ChangeState(ToolState.InDrag);

            return;
        }

        ChangeState(ToolState.InUse);

        if (CurrentBreakable != null && CurrentBreakable.CurrentLifePoints > 0)
        {
            // Damage grows with frame time, about 0.0167 per frame at 60 frames per second.
            CurrentBreakable.Damage(Time.deltaTime);
        }
    }

    protected override void GoToStartPosition()
    {
        GoToOriginPosition();
        transform.DOScale(IconSize, MovingDelay);
        Sprite.transform.DOLocalRotate(V3Zero, MovingDelay).SetDelay(0);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        var breakable = other.gameObject.GetComponent<BaseBreakable>();

        if (breakable == null) return;

        if (breakable.FixingToolId != ToolId) return;

        if (breakable.State == BreakState.Clear)
        {
            CurrentBreakable = breakable;
            ChangeState(ToolState.InUse);
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        if (ToolState != ToolState.InUse) return;

        CurrentBreakable = null;
        ChangeState(ToolState.InDrag);
    }

    protected override void Released()
    {
        Sprite.DOLocalMove(SpriteStartPosition, MovingDelay);
        IsHold = false;

        ChangeState(ToolState.Idle);
    }

    public override void ShowTutorial(float showTime)
    {
        // The callback captures this local, so it destroys this clone even if _spirit is replaced
        // later.
        var spirit = _spirit = Instantiate(this);
        _spirit.transform.position = transform.position;
        _spirit.transform.SetZ(_spirit.transform.position.z - 1);
        _spirit.transform.localScale = transform.localScale;
        _spirit.SetColliderState(false);

        // Instantiate(this) returns a KercherTool, so the cast reads the clone's own _sprites
        // list.
        foreach (var spriteRenderer in ((KercherTool)_spirit)._sprites)
        {
            spriteRenderer.color = new Color(
                spriteRenderer.color.r,
                spriteRenderer.color.g,
                spriteRenderer.color.b,
                (spriteRenderer.color.a > 0.1f) ? 0.4f : 0.0f);
        }

        // The clone keeps its z, one unit below the tool's, while x and y move to the controller.
        _spirit.transform.DOMove(new Vector3(FixingController.transform.position.x, FixingController.transform.position.y, _spirit.transform.position.z), showTime).OnComplete(() =>
        {
            Destroy(spirit.gameObject);
        });
        _spirit.transform.DOScale(HoldSize, showTime);

        ((KercherTool)_spirit)._isSpirit = true;
    }

    public override void HideTutorial()
    {
        if (_spirit != null)
        {
            // A destroyed clone compares equal to null, so this skips one that finished its move.
            Destroy(_spirit.gameObject);
        }
    }
}
