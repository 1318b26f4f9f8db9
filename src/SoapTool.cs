/*
 * Makes the soap tool follow the pointer while held and raycast forward from its interaction point
 * each frame to pick a target. A matching target in Clear or Stolen state becomes CurrentBreakable
 * and puts the tool in InUse, which rotates the sprite and plays the water particles and soap
 * sound. Losing the target falls back to InDrag. While the tool is in use, each frame deals
 * deltaTime damage and releases the tool once the target's life runs out. ShowTutorial makes a
 * faded clone that is flagged to skip state changes and updates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class SoapTool : BaseFixingTool
{
    [SerializeField]
    private SVGImporter.SVGRenderer _cover;
    [SerializeField]
    private ParticleSystem _water;
    private Tween _rotationTween;
    private bool _isSpirit;
    private BaseFixingTool _spirit;
    protected override void ChangeState(ToolState newToolState)
    {
        // Tutorial clones ignore state changes so they never animate the cover, particles or
        // sound.
        if (_isSpirit)
        {
            return;
        }
        base.ChangeState(newToolState);
        _rotationTween?.Kill();
        switch (newToolState)
        {
            case ToolState.Idle:
                // DOKill stops any running cover move first, so the raise and lower tweens don't
                // fight over the same transform.
                _cover.transform.DOKill();
                _cover.transform.DOLocalMoveY(0, 0.5f);
                DOTween.To(() => _cover.color.a, (newAlpha) =>
                {
                    _cover.color = new Color(_cover.color.r, _cover.color.g, _cover.color.b, newAlpha);
                }, 1, 0.2f).SetEase(Ease.Linear);
                Sprite.DOLocalRotate(Vector3.forward, 0.2f).SetEase(Ease.Linear);
                _water.Stop();
                _soundManager.StopSound(SoundKeyType.key, "s_heliWash_soap");
                break;
            case ToolState.InUse:
                Sprite.DOLocalRotate(Vector3.forward * 100, 0.2f).SetEase(Ease.Linear);
                _water.Play();
                _soundManager.PlaySfx("s_heliWash_soap");
                break;
            case ToolState.InDrag:
                _cover.transform.DOKill();
                _cover.transform.DOLocalMoveY(1, 0.5f).SetEase(Ease.Linear);
                DOTween.To(() => _cover.color.a, (newAlpha) =>
                {
                    _cover.color = new Color(_cover.color.r, _cover.color.g, _cover.color.b, newAlpha);
                }, 0, 0.2f).SetEase(Ease.Linear);
                Sprite.DOLocalRotate(Vector3.forward * IconAngle, 0.2f).SetEase(Ease.Linear);
                // Dragging clears particles at once, whereas Idle only stops emission and lets
                // emitted particles finish.
                _water.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                _soundManager.StopSound(SoundKeyType.key, "s_heliWash_soap");
                break;
        }
    }

    protected override void GoToStartPosition()
    {
        GoToOriginPosition();
        transform.DOScale(IconSize, MovingDelay);
        Sprite.transform.DOLocalRotate(V3Zero, MovingDelay);
    }

    protected override void Update()
    {
        if (_isSpirit)
        {
            return;
        }

        if (IsHold && !IsFreeze && Camera != null)
        {
            // The Z distance is the negated camera Z, which lands the point on the z = 0 plane for
            // a camera looking along +Z; only X and Y are copied so the tool keeps its depth.
            Vector3 newPosition = Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.transform.position.z));
            transform.position = new Vector3(newPosition.x, newPosition.y, transform.position.z);
        }
        if (ToolState == ToolState.InUse && CurrentBreakable != null)
        {
            CurrentBreakable.Damage(Time.deltaTime);
            if (CurrentBreakable.CurrentLifePoints <= 0)
            {
                // An extra ten frames' worth of damage lets the target run its zero-life branch
                // before the tool releases.
                CurrentBreakable.Damage(Time.deltaTime * 10);
                "Released".LogEditor(Color.cyan);
                SetColliderState(false);
                Release();
            }
        }
        // Hits are sorted by distance, so index 0 is the nearest collider along +Z within 200
        // units.
        List<RaycastHit> hits = Physics.RaycastAll(InteractivPoint.position, Vector3.forward, 200f).OrderBy(h => h.distance).ToList();
        if (hits == null || hits.Count == 0 || hits[0].collider == null)
        {
            MissingFoamFocus();
            return;
        }

        BaseBreakable foundBreakable = hits[0].collider.GetComponent<BaseBreakable>();
        if (foundBreakable == null || foundBreakable.FixingToolId != this.ToolId)
        {
            MissingFoamFocus();
            return;
        }

        if (CurrentBreakable == null)
        {
            // A target is only taken while none is held, so switching targets needs
            // MissingFoamFocus to clear the current one first.
            if (foundBreakable.State == BreakState.Clear ||
                foundBreakable.State == BreakState.Stolen)
            {
                CurrentBreakable = foundBreakable;
                if (ToolState != ToolState.InUse)
                {
                    ChangeState(ToolState.InUse);
                }
            }
        }
    }
    /// <summary>
    /// Leaving the target while spraying drops back to InDrag and clears the target reference, so
    /// the next matching hit starts over.
    /// </summary>
    private void MissingFoamFocus()
    {
        if (ToolState == ToolState.InDrag)
        {
            CurrentBreakable = null;
        }
        if (ToolState != ToolState.InUse)
        {
            return;
        }
        ChangeState(ToolState.InDrag);
        CurrentBreakable = null;
    }
    protected override void Released()
    {
        Sprite.DOLocalMove(V3Zero, MovingDelay);
        FixingController.RestoreCameraPosition();
        IsHold = false;
        ChangeState(ToolState.Idle);
    }

    public override void ShowTutorial(float showTime)
    {
        // The clone copies this component; its _isSpirit flag is set after the tweens start, and
        // the clone destroys itself when its move to the controller ends.
        var spirit = _spirit = Instantiate(this);
        _spirit.transform.position = transform.position;
        _spirit.transform.SetZ(_spirit.transform.position.z - 1);
        _spirit.transform.localScale = transform.localScale;
        _spirit.SetColliderState(false);
        foreach (SVGImporter.SVGRenderer renderer in _spirit.SvgRenderers)
        {
            // Visible parts drop to 0.4 alpha, and near-invisible ones at 0.1 or less drop to 0.
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, renderer.color.a > 0.1f ? 0.4f : 0f);
        }
        _spirit.transform.DOMove(new Vector3(FixingController.transform.position.x, FixingController.transform.position.y, _spirit.transform.position.z), showTime).OnComplete(() => { Destroy(spirit.gameObject); });
        _spirit.transform.DOScale(HoldSize, showTime);
        ((SoapTool)_spirit)._isSpirit = true;
    }

    public override void HideTutorial()
    {
        // Guards against a clone that its own tween has already destroyed.
        if (_spirit != null)
        {
            Destroy(_spirit.gameObject);
        }
    }
}
