/*
 * Implements a grabber that picks up BaseBreakable items in the Framework state and drops them on
 * an object tagged trashbox. Pressed opens the two forks. While the state is InDrag, Update casts
 * a forward ray and either looks for an item to focus through FindBranch or, once _isGrabBranch is
 * set, looks for the trash box through FindTrashBox. CheckFocus turns a kept focus into DoWork,
 * which starts Work; Work parents the item under InteractivPoint and closes the forks on it.
 * FindTrashBox then moves the item into the trash box, counts it off on HeliWashController and
 * hides it.
 */
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;

public class MechanicHandTool : BaseFixingTool
{
    [SerializeField]
    private Transform _leftFork;

    [SerializeField]
    private Transform _rightFork;

    private Tween _leftForkTween;
    private Tween _rightForkTween;

    /// <summary>
    /// This stays true from DoWork until a trash box is hit, and it decides which search Update
    /// runs.
    /// </summary>
    private bool _isGrabBranch;

    /// <summary>
    /// The open and close methods return early unless this flag changes, so their tweens and sounds
    /// run only on a real change.
    /// </summary>
    private bool _isOpen;

    private BaseFixingTool _spirit;

    protected override IEnumerator Work()
    {
        transform.SetParent(FixingController.BrokenComponentsBucket);
        FixingController.MoveTrashBox(true);

        CurrentBreakable.ToString().LogEditor(Color.black);

        CurrentBreakable.SetColliderState(false);
        CurrentBreakable.transform.SetParent(InteractivPoint);
        _rightFork.transform.DOLocalMoveZ(-0.01f, 0);
        yield return new WaitForSeconds(0.1f);

        CurrentBreakable.ToString().LogEditor(Color.black);

        // The item slides to the grip point over 0.3 seconds, and the forks start closing 0.2
        // seconds later while it is still moving.
        CurrentBreakable.transform.DOLocalMove(Vector3.zero, 0.3f);

        yield return new WaitForSeconds(0.1f);

        _soundManager.PlaySfx("s_heliWash_pliersClose", "", null, false, false);
        // An offset of 10 leaves the forks at -10 and +10 degrees, gripping the item instead of
        // closing to 0.
        CloseForkYield(10);

        // While frozen the tool does not follow the pointer, so it catches up over 0.1 seconds
        // before IsFreeze is cleared.
        if (IsHold && IsFreeze)
        {
            transform.DOMove(
                Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.transform.position.z)),
                0.1f);
        }

        yield return new WaitForSeconds(0.1f);

        IsFreeze = false;
        Sprite.SetLocalZ(0);
    }

    protected override void Released()
    {
        Sprite.DOLocalMove(SpriteStartPosition, MovingDelay);
        CloseForkYield();

        FixingController.RestoreCameraPosition();

        // With nothing held the base release runs; with an item held, the tool slides back to
        // local zero with colliders off and they are turned on again when the move ends.
        if (CurrentBreakable == null)
        {
            base.Released();
            _rightFork.transform.DOLocalMoveZ(-0.2f, 0);
        }
        else
        {
            IsHold = false;

            SetColliderState(false);
            transform.DOLocalMove(V3Zero, MovingDelay)
                .OnComplete(() => SetColliderState(true));
        }
    }

    protected override void Pressed()
    {
        base.Pressed();
        // While an item is held the forks stay closed on it.
        if (CurrentBreakable != null) return;

        _rightFork.SetLocalZ(-0.1f);
        OpenForkYield();
    }

    private void OpenForkYield()
    {
        if (_isOpen) return;

        _isOpen = true;

        KillTween();

        _soundManager.PlaySfx("s_heliWash_pliersOpen", "", null, false, false);

        // The forks move to mirrored angles, -30 and +30 degrees, over 0.3 seconds.
        _rightForkTween = _rightFork.DOLocalRotate(new Vector3(0, 0, -30), 0.3f);
        _leftForkTween = _leftFork.DOLocalRotate(new Vector3(0, 0, 30), 0.3f);
    }

    private void CloseForkYield(float offset = 0)
    {
        if (!_isOpen) return;

        _isOpen = false;

        KillTween();

        // localEulerAngles runs from 0 to 360, so -10 reads as 350 and -30 as 330; the sound is
        // skipped only between 0 and 2 degrees.
        if (_rightFork.localEulerAngles.z > 2) _soundManager.PlaySfx("s_heliWash_pliersClose", "", null, false, false);
        _rightForkTween = _rightFork.DOLocalRotate(Vector3.forward * -offset, 0.3f);
        _leftForkTween = _leftFork.DOLocalRotate(Vector3.forward * (offset), 0.3f);
    }

    private void KillTween()
    {
        _rightForkTween?.Kill();
        _leftForkTween?.Kill();
    }

    protected override void GoToOriginPosition()
    {
        base.GoToOriginPosition();
        CloseForkYield();
    }

    protected override void GoToStartPosition()
    {
        GoToOriginPosition();
        transform.DOScale(IconSize, MovingDelay);
        Sprite.transform.DOLocalRotate(V3Zero, MovingDelay).SetDelay(0);
    }

    protected override void Update()
    {
        if (IsHold && !IsFreeze)
        {
            if (Camera != null)
            {
                var pointer = Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.transform.position.z));
    
                transform.position = new Vector3(pointer.x, pointer.y, transform.position.z);
            }
        }

        // Pointer following above runs in every state, but the searches run only while dragging.
        if (ToolState != ToolState.InDrag) return;

        var hits = Physics.RaycastAll(InteractivPoint.position, Vector3.forward, 200).OrderBy(h => h.distance).ToList();

        if (_isGrabBranch)
        {
            FindTrashBox(hits);
        }
        else
        {
            FindBranch(hits);
        }
    }

    private void FindTrashBox(System.Collections.Generic.List<RaycastHit> hits)
    {
        // Only the nearest hit counts, and only if it is tagged trashbox; otherwise the item stays
        // held.
        if (hits == null || hits.Count == 0 || !hits[0].collider.CompareTag("trashbox")) return;

        _isGrabBranch = false;

        Transform trashPos = hits[0].transform;

        OpenForkYield();

        transform.SetParent(Slot);

        // This copy is kept in a local because the completion callback sets CurrentBreakable to
        // null.
        BaseBreakable branch = CurrentBreakable;

        (FixingController as HeliWashController).DecrementBranch();

        // IsFreeze stops Update from moving the tool during the 0.2 second drop.
        IsFreeze = true;

        branch.transform.DOMove(trashPos.position, 0.2f).OnComplete(() =>
        {
            CurrentBreakable = null;
            IsFreeze = false;
            branch.gameObject.SetActive(false);
            FixingController.MoveTrashBox(false);
        });
    }

    private void FindBranch(System.Collections.Generic.List<RaycastHit> hits)
    {
        if (hits == null || hits.Count == 0)
        {
            MissingFocus();

            return;
        }

        var breakable = hits[0].collider.GetComponent<BaseBreakable>();

        if (breakable == null)
        {
            MissingFocus();

            return;
        }

        // An item is taken only in the Framework state and only when nothing is in focus, so the
        // first focused item stays until MissingFocus clears it.
        if (breakable.State == BreakState.Framework && !InFocus)
        {
            CurrentBreakable = breakable;
            SetFocus();
        }
    }

    private void MissingFocus()
    {
        CurrentBreakable = null;
        InFocus = false;
        // Cancelling a pending CheckFocus means a focus lost before that call never starts a grab.
        CancelInvoke(nameof(CheckFocus));
    }

    private void CheckFocus()
    {
        // Clearing InFocus first lets each focus lead to at most one DoWork.
        if (!InFocus) return;
        InFocus = false;

        DoWork();
    }

    private void DoWork()
    {
        // A focused item with another tool's id is left alone.
        if (CurrentBreakable != null && CurrentBreakable.FixingToolId == ToolId)
        {
            _isGrabBranch = true;
            StartCoroutine(Work());
        }
    }

    public override void ShowTutorial(float showTime)
    {
        var spirit = _spirit = Instantiate(this);
        _spirit.transform.position = transform.position;
        _spirit.transform.SetZ(_spirit.transform.position.z - 1);
        _spirit.transform.localScale = transform.localScale;
        _spirit.SetColliderState(false);

        foreach (var spriteRenderer in _spirit.SvgRenderers)
        {
            spriteRenderer.color = new Color(
                spriteRenderer.color.r,
                spriteRenderer.color.g,
                spriteRenderer.color.b,
                (spriteRenderer.color.a > 0.1f) ? 0.4f : 0.0f);
        }

        // While an item is held the clone aims 3 units below the controller.
        _spirit.transform.DOMove(new Vector3(FixingController.transform.position.x,
            FixingController.transform.position.y - (_isGrabBranch ? 3 : 0),
            _spirit.transform.position.z), showTime).OnComplete(() =>
            {
                Destroy(spirit.gameObject);
            });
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
