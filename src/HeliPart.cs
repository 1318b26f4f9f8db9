/*
 * Lets the player drag a helicopter part onto its node on a PlayerHeli, or shows a subscription
 * popup when the reward data does not allow it. Init must run first to supply the reward data,
 * camera and target helicopter. Pressing checks eligibility and starts holding. Update then
 * follows the pointer and raises an attach flag near the node, which makes OnAttachStateChange
 * snap the part there and hide the part already in that slot. Release installs the part, flies it
 * in after a short tap, or throws it off screen and destroys it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Common.ContentService;
using SVGImporter;
using UnityEngine;
using Zenject;

public class HeliPart : AbstractButton
{
    public event Action OnDrop;
    
    [Inject]
    private readonly IContentService _contentService;
    
    [Inject]
    private readonly PopupManager _popupManager;
    
    /// <summary>
    /// Largest distance in world X/Y, with Z ignored, between the pointer and the target node at
    /// which the part counts as attached.
    /// </summary>
    private float _minDistanceToAttach = 2f;

    /// <summary>
    /// Sentinel meaning "no error popup".
    /// </summary>
    private const PopupId NoErrorPopup = (PopupId) 15478;
    
    public HeliPartCustom Custom;
    public HeliPartId HeliPartId;
    public Transform Rotor;
    public SpriteRenderer RotorWind;
    [SerializeField] private List<SVGRenderer> _commonSvGs = new List<SVGRenderer>();
    
    public string ResourcePath => _resourcePath;
    public RewardHeliJson RewardHeli => _rewardHeli;

    private bool _isHold;
    private bool _isAttached;
    private bool _lastAttachState;
    private Vector3 _pressedPosition, _target;
    private Tween _twMove, _twScale;
    private RewardHeliJson _rewardHeli;
    private Camera _camera;
    private PlayerHeli _heliCarkas;
    private string _resourcePath;
    private PopupId _errorPopup;
    /// <summary>
    /// Translucent clone made by ShowTutorial; HideTutorial destroys it.
    /// </summary>
    private HeliPart _spirit;

    public void ShowTutorial(float showTime)
    {
        // No hint is shown when the slot on the helicopter is already filled.
        if (_heliCarkas.Parts[HeliPartId] != null)
        {
            return;
        }

        // The local copy is captured by the completion callback, so that call destroys its own
        // clone even if a later call replaces _spirit.
        var spirit = _spirit = Instantiate(this, null);
        _spirit.transform.position = transform.position;
        // One unit lower in Z than the original, with the collider off, so the clone cannot take
        // input.
        _spirit.transform.SetZ(_spirit.transform.position.z - 1f);
        _spirit.transform.localScale = transform.localScale;
        _spirit.SetColliderState(false);
        _spirit.Custom.CurrentPallete = Custom.CurrentPallete;

        foreach (var svg in _spirit._commonSvGs)
        {
            // Visible shapes become 40% opaque and nearly invisible ones become fully transparent,
            // which turns the clone into a ghost.
            svg.color = new Color(svg.color.r, svg.color.g, svg.color.b, svg.color.a > 0.1f ? 0.4f : 0f);
        }

        // Moves to the node's X/Y while keeping the clone's own Z, then destroys the clone when
        // the move ends.
        _spirit.transform.DOMove(new Vector3(_heliCarkas.GetDetailNode(HeliPartId).position.x, _heliCarkas.GetDetailNode(HeliPartId).position.y, _spirit.transform.position.z), showTime)
            .OnComplete(() =>
            {
                Destroy(spirit.gameObject);
            });
        _spirit.transform.DOScale(_heliCarkas.GetDetailNode(HeliPartId).localScale, showTime);
    }

    public void HideTutorial()
    {
        if (_spirit != null)
        {
            Destroy(_spirit.gameObject);
        }
    }

    public void Init(RewardHeliJson rewardHeli,
        string resourcePath,
        Camera camera,
        PlayerHeli heliCarkas)
    {
        _rewardHeli = rewardHeli;
        _resourcePath = resourcePath;
        _camera = camera;
        _heliCarkas = heliCarkas;
        // Resting size in the tray; pressing grows the part to full scale.
        transform.localScale = Vector3.one * 0.35f;
        transform.SetLocalZ(-0.1f);
    }

    protected override void ButtonPressed()
    {
        _pressedPosition = transform.position;
        
        // Without reward data nothing is checked and holding never starts.
        if (_rewardHeli == null)
        {
            return;
        }

        _errorPopup = NoErrorPopup;
        
        if (_rewardHeli.IsVipHelicopter && !_contentService.IsUnlockAll)
        {
            _errorPopup = PopupId.NewHeliBySubscribe;
        }

        // The current palette index must be below the value stored for this part. With a value of
        // 2, palette 1 passes, but palette 2 gives 3 > 2 and is blocked.
        if (Custom.CurrentPallete + 1 > _rewardHeli.Parts[HeliPartId])
        {
            _errorPopup = PopupId.NewHeliBySubscribe;
        }

        // Holding starts only when no error was found. The target is cached here so that Update
        // can compare against it every frame.
        if (_errorPopup == NoErrorPopup)
        {
            transform.DOScale(Vector3.one, 0.1f);
            _isHold = true;
            _target = _heliCarkas.GetDetailNode(HeliPartId).transform.position;
        }
    }

    private void ShowErrorPopupYield()
    {
        if (_errorPopup == PopupId.NewHeliBySubscribe)
        {
            _popupManager.ShowPopup(_errorPopup, args: new object[] {HeliPartId, _rewardHeli, Custom.CurrentPallete});
            
            return;
        }
        
        _popupManager.ShowPopup(_errorPopup);
    }

    protected override void Released()
    {
        // A blocked press does not drag. The popup is delayed by 0.1 s through Invoke, which looks
        // the method up by its name string.
        if (_errorPopup != NoErrorPopup)
        {
            Invoke(nameof(ShowErrorPopupYield), 0.1f);

            return;
        }
        
        _isHold = false;
        OnDrop?.Invoke();
        // The part stops taking input on every path that gets past the error check.
        Collider.enabled = false;

        if (_isAttached)
        {
            "Attached".LogEditor(Color.cyan);
            SetColliderState(false);
            _heliCarkas.SetDetail(this);
            // A zero-duration tween sets the local Z to 1.
            transform.DOLocalMoveZ(1f, 0);
        }
        else
        {
            var distanceFromStart = Math.Sqrt(
                Math.Pow(_pressedPosition.x - transform.position.x, 2)
                + Math.Pow(_pressedPosition.y - transform.position.y, 2));

            // A release within 2 units of the press point is treated as a tap. The part flies to
            // the node in 0.25 s and is installed there, so this path returns before the existing
            // part is re-shown.
            if (distanceFromStart < 2)
            {
                SetColliderState(false);
                transform.SetParent(null);
                _twMove?.Kill();
                _twScale?.Kill();
                transform.DOScale(Vector3.one, 0.5f);
                transform.DOMove(new Vector3(_target.x, _target.y, transform.position.z), 0.25f).OnComplete(() =>
                {
                    _heliCarkas.SetDetail(this);
                    transform.DOLocalMoveZ(1f, 0);
                });

                return;
            }
            else
            {
                transform.DOKill();
                transform.DOScale(Vector3.one * 0.5f, 0.5f);
                // Dragged away but not attached: the part shrinks and follows a curve off screen,
                // then is destroyed.
                transform.DOPath(GetPath(transform), 1.5f, PathType.CatmullRom, PathMode.Full3D, 10)
                    .OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
            }
        }

        // Whatever part the slot holds is shown again, undoing the hide done while hovering.
        if (_heliCarkas.Parts[HeliPartId] != null)
        {
            _heliCarkas.Parts[HeliPartId].gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        if (_isHold)
        {
            // The pointer is projected 170 units in front of the camera. Only X/Y are compared
            // with the target.
            var newPos = _camera.ScreenToWorldPoint(new Vector3(
                Input.mousePosition.x, 
                Input.mousePosition.y, 
                170));
            _isAttached = Math.Sqrt(
                Math.Pow(newPos.x - _target.x, 2)
                    + Math.Pow(newPos.y - _target.y, 2)) < _minDistanceToAttach;
            
            // While attached, the part is left to the snap tween instead of following the pointer.
            if (!_isAttached)
            {
                transform.position = newPos;
            }
        }

        // Reacts only on the frame where the attach state flips, so tweens are not restarted every
        // frame.
        if (_lastAttachState != _isAttached)
        {
            OnAttachStateChange();
        }
        
        _lastAttachState = _isAttached;
    }

    private void OnAttachStateChange()
    {
        // Running tweens are killed so the old and new motions do not fight over the transform.
        _twMove?.Kill();
        _twScale?.Kill();

        if (_isAttached)
        {
            _twMove = transform.DOMove(_target, 0.1f).OnComplete(() =>
                {
                    // Checked again when the tween finishes, because the pointer may have left or
                    // been released during the 0.1 s move.
                    if (_heliCarkas.Parts[HeliPartId] != null && _isHold && _isAttached)
                    {
                        _heliCarkas.Parts[HeliPartId].gameObject.SetActive(false);
                    }
                });
            
            _twScale = transform.DOScale(Vector3.one, 0.1f);
        }
        else
        {
            if (_heliCarkas.Parts[HeliPartId] != null)
            {
                _heliCarkas.Parts[HeliPartId].gameObject.SetActive(true);
            }
            
            _twScale = transform.DOScale(Vector3.one, 0.1f);
        }
    }

    private Vector3[] GetPath(Transform startPos)
    {
        var path = new List<Vector3>();
        // An X of exactly 0 is nudged to 0.01 so Math.Sign returns 1 and not 0, which sends the
        // part to the right.
        var signPosX = startPos.position.x == 0f ? startPos.position.x + 0.01f : startPos.position.x;
        // The first waypoint lies halfway between |x| and 20, 3 units higher. For x = -4, it is at
        // -12, and the last point is at -20, 4 units below the start.
        path.Add(new Vector3(((20 - Math.Abs(startPos.position.x)) / 2 + Math.Abs(startPos.position.x)) * Math.Sign(signPosX), startPos.position.y + 3, startPos.position.z));
        path.Add(new Vector3(20 * Math.Sign(signPosX), startPos.position.y - 4, startPos.position.z));
        return path.ToArray();
    }
}
