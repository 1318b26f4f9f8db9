/*
 * Drives a blower tool that, while held, follows the pointer and casts a ray forward from
 * InteractivPoint each frame. It damages the nearest BaseBreakable by the frame time. The hit
 * result picks the state through ChangeState, which is where the particles, the sound volume, the
 * rotor spin and the wind sprite are started or stopped. Trigger callbacks also switch between
 * InUse and InDrag, and Released drops the tool to Idle. ShowTutorial spawns a translucent clone
 * that glides to the controller and destroys itself.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;

public class AirBlowerTool : BaseFixingTool
{
    [SerializeField]
    private Transform _rotor;

    [SerializeField]
    private SpriteRenderer _rotorWind; 

    [SerializeField] 
     private ParticleSystem _particleWind;

    /// <summary>
    /// ChangeState kills this loop on every transition and restarts it only for InUse and InDrag,
    /// so Idle leaves the rotor still.
    /// </summary>
    private Tween _rotationTween;

    private BaseFixingTool _spirit;

    protected override void GoToStartPosition()
    {
        GoToOriginPosition();
        transform.DOScale(IconSize, MovingDelay);
        Sprite.transform.DOLocalRotate(V3Zero, MovingDelay).SetDelay(0);
    }

    protected override void ChangeState(ToolState newToolState)
    {
        // Update calls this every frame, so a call with the current state returns here and does
        // not restart effects.
        if (ToolState == newToolState) return;

        base.ChangeState(newToolState);

        _rotationTween?.Kill();

        switch (newToolState)
        {
            case ToolState.InUse:
                if (!_particleWind.isPlaying)
                {
                    _particleWind.Play();
                }
                // Leaving InUse only fades the sound to zero, so it may still be playing and is
                // faded back to full volume instead of being started again.
                if (_soundManager.IsPlayed("s_heliWash_airgun"))
                {
                    _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_heliWash_airgun", 1f, 0.2f);
                }
                else
                {
                    _soundManager.PlaySfx("s_heliWash_airgun", "", null, true, false);
                }
                // The value is seconds per full turn, so 0.25 spins four times faster than the 1
                // used while dragging.
                _rotationTween = TweenRotate(0.25f);
                _rotorWind.gameObject.SetActive(true);

                break;

            case ToolState.InDrag:
                _particleWind.Stop();
                _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_heliWash_airgun", 0f, 0.2f);
                _rotationTween = TweenRotate(1f);
                _rotorWind.gameObject.SetActive(false);

                break;

            case ToolState.Idle:
                _particleWind.Stop();
                _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_heliWash_airgun", 0f, 0.2f);
                _rotorWind.gameObject.SetActive(false);

                break;
        }
    }

    protected override void Update()
    {
        if (ToolState == ToolState.Idle) return;

        if (IsHold && !IsFreeze)
        {
            if (Camera != null)
            {
                var pointer = Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.transform.position.z));

                transform.position = new Vector3(pointer.x, pointer.y, transform.position.z);
            }
        }

        // RaycastAll does not order its hits, so they are sorted and only the nearest decides the
        // state.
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
            // At 60 frames per second each call passes about 0.0167, which adds up to 1 per second
            // over the target.
            CurrentBreakable.Damage(Time.deltaTime);
        }
    }

    private Tween TweenRotate(float velocity)
    {
        "Tween".LogEditor(Color.blue);

        // Resetting the angle makes each new loop start from zero, so a 360 degree Restart loop
        // wraps with no jump.
        _rotor.localRotation = Quaternion.EulerAngles(Vector3.zero);

        return _rotor
            .DOLocalRotate(Vector3.forward * 360, velocity, RotateMode.FastBeyond360)
            .SetLoops(-1, LoopType.Restart)
            .SetEase(Ease.Linear);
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
        Sprite.DOLocalMove(V3Zero, MovingDelay);
        FixingController.RestoreCameraPosition();
        IsHold = false;

        // Idle makes Update return at its first check, so movement, raycast and damage stop.
        ChangeState(ToolState.Idle);
    }

    public override void ShowTutorial(float showTime)
    {
        // The completion callback captures this local, so it destroys this clone even if a later
        // call replaces _spirit.
        var spirit = _spirit = Instantiate(this);
        _spirit.transform.position = transform.position;
        _spirit.transform.SetZ(_spirit.transform.position.z - 1);
        _spirit.transform.localScale = transform.localScale;
        _spirit.SetColliderState(false);

        foreach (var spriteRenderer in _spirit.SvgRenderers)
        {
            // Parts above 0.1 alpha become 0.4 and the rest become 0; for example alpha 1 gives
            // 0.4 and alpha 0.05 gives 0.
            spriteRenderer.color = new Color(
                spriteRenderer.color.r,
                spriteRenderer.color.g,
                spriteRenderer.color.b,
                (spriteRenderer.color.a > 0.1f) ? 0.4f : 0.0f);
        }

        _spirit.transform.DOMove(new Vector3(FixingController.transform.position.x, FixingController.transform.position.y, _spirit.transform.position.z), showTime).OnComplete(() =>
        {
            Destroy(spirit.gameObject);
        });
        _spirit.transform.DOScale(HoldSize, showTime);
    }

    public override void HideTutorial()
    {
        // A destroyed Unity object compares equal to null, so this skips a clone that has already
        // destroyed itself.
        if (_spirit != null)
        {
            Destroy(_spirit.gameObject);
        }
    }
}
