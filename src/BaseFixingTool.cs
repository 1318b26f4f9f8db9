/*
 * A draggable repair tool. While it is dragged, it casts a ray forward from its interaction point
 * every frame and looks for the nearest breakable that needs this tool's id. If a Broken or
 * Installed target stays under the point for the grab delay, an Invoke-scheduled check runs
 * DoWork. DoWork freezes the camera and UI, switches to InUse and starts the Work coroutine, which
 * subclasses override to carry out the repair and then call Release. A return to Idle restores
 * scale, sprite pose and interaction point. ShowTutorial sends a faded clone toward the first
 * component that needs this tool.
 */
#region using

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using SVGImporter;

#endregion

public class BaseFixingTool : DragItem
{
    #region datamembers

    /// <summary>
    /// Voice keys; one is picked at random each time Work starts.
    /// </summary>
    [SerializeField] protected List<string> _voiceover = new List<string>
        {"v_dedus_1", "v_dedus_2",
            "v_nolik_15", "v_nolik_10",
            "v_nolik_11", "v_simka_1"};

    [SerializeField] public ToolId ToolId;
    [SerializeField] protected Transform Sprite;
    [SerializeField] protected Transform InteractivPoint;
    [SerializeField] protected float IconAngle;
    [SerializeField] private List<SVGRenderer> _svgSprites;
    /// <summary>
    /// Seconds a target must stay in focus before work begins; SetFocus passes it to Invoke.
    /// </summary>
    private float _grabbingTime = 0.1f;
    /// <summary>
    /// Overwritten from InteractivPoint's local position in Init and SetFixingController, so
    /// GoToStartPosition puts the point back where it was at setup.
    /// </summary>
    [SerializeField] private Vector3 _interactivePointStartPosition;

    protected Vector3 SpriteStartPosition;
    protected ToolState ToolState;
    [SerializeField] protected FixingPlateController FixingController;
    protected Transform Slot;

    [Header("DONT FORGET TO REMOVE")] [SerializeField]
    protected BaseBreakable CurrentBreakable;

    [SerializeField] protected bool InFocus;

    /// <summary>
    /// The tutorial clone, kept so HideTutorial can destroy it before its tween finishes.
    /// </summary>
    private BaseFixingTool _spirit;

    #endregion

    #region properties

    public List<SVGRenderer> SvgRenderers => _svgSprites;

    #endregion

    #region LogicMethods

    /// <summary>
    /// Only Idle has a side effect, the return to the start pose; InDrag and InUse are just
    /// recorded and read by Update and Released.
    /// </summary>
    protected virtual void ChangeState(ToolState newToolState)
    {
        ToolState = newToolState;
        if (newToolState == ToolState.Idle)
            GoToStartPosition();
    }

    protected virtual void GoToStartPosition()
    {
        // Turns the collider back on after Release or DoWork turned it off.
        SetColliderState(true);
        FixingController.RestoreCameraPosition();
        GoToOriginPosition();

        transform.DOScale(IconSize, MovingDelay);
        Sprite.transform.DOLocalRotate(V3Zero, MovingDelay);
        Sprite.DOLocalMove(V3Zero, MovingDelay);
        InteractivPoint.transform.localPosition = _interactivePointStartPosition;
    }


    /// <summary>
    /// Grows to HoldSize, tilts the sprite by IconAngle and shifts it by HoldOffset from its start
    /// position, then enters InDrag so Update starts raycasting.
    /// </summary>
    protected override void Pressed()
    {
        base.Pressed();
        FixingController.FreezeCamMoving = false;
        transform.DOScale(HoldSize, MovingDelay);
        Sprite.transform.DOLocalRotate(new Vector3(0, 0, IconAngle), MovingDelay);
        Sprite.DOLocalMove(HoldOffset + SpriteStartPosition, MovingDelay);

        ChangeState(ToolState.InDrag);
    }

    /// <summary>
    /// Ends a use: the sprite returns, then the release logic runs, and the collider stays off
    /// until the next Idle state re-enables it.
    /// </summary>
    public void Release()
    {
        // The sprite slides back over MovingDelay while Released runs, so the collider is switched
        // off after the Idle transition has already re-enabled it.
        Sprite.DOLocalMove(SpriteStartPosition, MovingDelay);
        FixingController.RestoreCameraPosition();
        Released();
        SetColliderState(false);
    }

    protected override void Released()
    {
        base.Released();
        // Dropping the tool cancels any pending CheckFocus, so work cannot start after release.
        if (InFocus)
            MissingFocus();
        // While InUse the Work coroutine owns the state and sets Idle itself when it finishes.
        if (ToolState == ToolState.InUse)
            return;
        ChangeState(ToolState.Idle);
    }

     public override void Init(Camera newCamera)
    {
        base.Init(newCamera);
        // Rotation is zeroed before the local position is captured; Pressed and Release both move
        // relative to SpriteStartPosition, so Init must run first.
        Sprite.transform.eulerAngles = V3Zero;
        SpriteStartPosition = Sprite.localPosition;
        _interactivePointStartPosition = InteractivPoint.localPosition;
    }

    protected virtual IEnumerator Work()
    {
        // Subclasses start this with StartCoroutine(base.Work()), so the voice plays alongside
        // their own sequence.
        yield return new WaitForEndOfFrame();
        _soundManager.PlayVoice(_voiceover.GetRandomItem(), "", null);
    }

    protected virtual IEnumerator Cleaning()
    {
        yield return new WaitForEndOfFrame();
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
    }

    protected override void Update()
    {
        base.Update();
        if (ToolState != ToolState.InDrag)
            return;


        Debug.DrawLine(InteractivPoint.position, InteractivPoint.position + Vector3.forward, Color.white, 50f);
        // Hits are sorted nearest first, and only the closest collider is considered below.
        var hits = Physics.RaycastAll(InteractivPoint.position, Vector3.forward, 200f).OrderBy(h => h.distance).ToList();

        if (hits == null || hits.Count == 0 || hits[0].collider == null)
        {
            MissingFocus();
            return;
        }

        var breakable = hits[0].collider.GetComponent<BaseBreakable>();
        if (breakable == null || breakable.FixingToolId != ToolId)
        {
            MissingFocus();
            return;
        }

        StringExtensions.LogEditor("Find - " + breakable, new Color(0.5f, 0, 9, 0.8f));
        // Only Broken or Installed targets can gain focus; the Sponge subclass adds Dirty in its
        // own Update.
        if (breakable.State == BreakState.Broken || breakable.State == BreakState.Installed)
        {
            if (!InFocus)
            {
                CurrentBreakable = breakable;
                SetFocus();
            }
        }

        // If the nearest matching breakable is not the focused one, focus and its pending check
        // are cancelled, so the grab delay restarts on the new target.
        if (CurrentBreakable != breakable)
        {
            MissingFocus();
        }
    }

    protected void SetFocus()
    {
        InFocus = true;
        // CheckFocus fires only if no MissingFocus cancels it during _grabbingTime.
        Invoke(nameof(CheckFocus), _grabbingTime);
    }

    protected void MissingFocus()
    {
        CurrentBreakable = null;
        InFocus = false;
        CancelInvoke(nameof(CheckFocus));
    }

    private void CheckFocus()
    {
        if (InFocus)
        {
            // InFocus is cleared before DoWork, so a later Released skips MissingFocus and
            // CurrentBreakable stays set for the Work coroutine.
            InFocus = false;
            DoWork();
        }
    }

    private void DoWork()
    {
        FixingController.FreezeCamMoving = true;
        FixingController.UiLock(true);
        IsFreeze = true;
        // InUse is set before Work starts, so a release during work does not send the tool back to
        // Idle.
        ChangeState(ToolState.InUse);
        SetColliderState(false);
        StartCoroutine(Work());
        // Moves the sprite so the interaction point lands on the target's point in x and y,
        // keeping the sprite's z. Example: sprite at (0,0), point at (1,-1), target point at (5,5)
        // gives (5,5)+(-1,1) = (4,6).
        if (InteractivPoint != null && CurrentBreakable.InteractivePoint != null)
            Sprite.DOMove(new Vector3(CurrentBreakable.InteractivePoint.position.x,
                    CurrentBreakable.InteractivePoint.position.y,
                    Sprite.position.z) + (Sprite.position - InteractivPoint.position),
                0.25f);
    }

    protected virtual void OnTriggerExit(Collider other)
    {
    }
    
    /// <summary>
    /// Called by ToolBar right after it instantiates the tool in a slot.
    /// </summary>
    public void SetFixingController(Transform parentSlot, FixingPlateController gameController)
    {
        _interactivePointStartPosition = InteractivPoint.localPosition;
        FixingController = gameController;
        Slot = parentSlot;
    }

    public override void ShowTutorial(float showTime)
    {
        // A Stolen component anywhere suppresses the tutorial entirely.
        foreach (var component in FixingController.RadioComponents)
        {
            if (component.State == BreakState.Stolen)
                return;
        }
        
        foreach (var component in FixingController.RadioComponents)
        {
            if ((component.State == BreakState.Broken || component.State == BreakState.Installed || component.State == BreakState.Dirty) && component.FixingToolId == ToolId)
            {
                // The local spirit is captured by OnComplete, so the callback destroys this exact
                // clone even if _spirit is replaced later.
                var spirit = _spirit = Instantiate(this);
                _spirit.transform.position = transform.position;
                // The clone sits one unit lower in z than the original tool.
                _spirit.transform.SetZ(_spirit.transform.position.z - 1);
                _spirit.transform.localScale = transform.localScale;
                _spirit.SetColliderState(false);
                foreach (var svgSprite in _spirit._svgSprites)
                {
                    // Visible parts fade to 0.4 alpha; parts at 0.1 alpha or less become fully
                    // transparent.
                    svgSprite.color = new Color(svgSprite.color.r, svgSprite.color.g, svgSprite.color.b, svgSprite.color.a > 0.1f ? 0.4f : 0f);
                }

                _spirit.transform.DOMove(new Vector3(component.transform.position.x, component.transform.position.y, _spirit.transform.position.z), showTime)
                    .OnComplete(() => Destroy(spirit.gameObject));
                if (_spirit.Sprite != null)
                    _spirit.Sprite.DOLocalMove(_spirit.Sprite.localPosition - _spirit.InteractivPoint.localPosition, showTime);
                _spirit.transform.DOScale(HoldSize, showTime);
                // Only the first matching component gets a clone.
                return;
            }
        }
    }

    public override void HideTutorial()
    {
        if (_spirit != null)
            Destroy(_spirit.gameObject);
    }
    #endregion
}
