/*
 * Base class for items the player drags from the toolbar. While held, the item follows the
 * pointer. Subclasses can slide it back or scale it to icon size, with the collider off until the
 * tween ends. Pressed and Released from AbstractButton set the hold flag that Update reads each
 * frame, and the freeze flag blocks both pickup and following. In the editor, a one-shot flag
 * gathers child renderers that SetSpiritAlpha then fades together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SVGImporter;
using UnityEngine;

// Объекты, которые можно провернуть.
[ExecuteInEditMode]
public class DragItem : AbstractButton, ITutorialObject
{
    [SerializeField] private Camera _camera;
    // Фиксированный размер в панели инструментов. Меняется анимацией.
    [SerializeField] protected Vector3 IconSize;
    // Размер объекта в руке.
    [SerializeField] protected Vector3 HoldSize;
    // Смещение объекта в руке, для лучшей видимости.
    [SerializeField] protected Vector3 HoldOffset;
    [SerializeField] private bool _isHold;
    [SerializeField] private bool _isFreeze;
    [SerializeField] private List<SVGRenderer> _svgCommonSprites;
    [SerializeField] private List<SpriteRenderer> _commonSprites;
    [Header("DONT FORGET TO REMOVE")]
    [SerializeField] private bool _findAndFillSprites;

    protected Vector3 V3Zero = Vector3.zero;
    protected float MovingDelay = 0.25f;

    /// <summary>
    /// A time under .01 applies the alpha at once; otherwise each renderer is tweened over that
    /// many seconds.
    /// </summary>
    protected void SetSpiritAlpha(float alpha, float time)
    {
        if (Math.Abs(time) < .01f)
        {
            foreach (var sprite in _commonSprites)
                sprite.SetAlpha(alpha);
            
            // SVG parts already at or below .01 alpha are kept at zero, so hidden parts stay
            // hidden when the item fades in.
            foreach (var svg in _svgCommonSprites)
                svg.color = new Color(svg.color.r, svg.color.g, svg.color.b, svg.color.a > .01f ? alpha : 0);
        }
        else
        {
            foreach (var sprite in _commonSprites)
                sprite.SetAlpha(alpha, time);
            
            foreach (var svg in _svgCommonSprites)
            {
                if (svg.color.a < .01f)
                {
                    svg.color = new Color(svg.color.r, svg.color.g, svg.color.b, 0);
                    continue;
                }
                
                // Only the alpha is tweened, and the color is rebuilt from the current RGB on each
                // step.
                DOTween.To(()=> svg.color.a, newA =>
                {
                    svg.color = new Color(svg.color.r, svg.color.g, svg.color.b, newA);
                }, alpha, time);
            }
        }
    }

    public Camera Camera
    {
        get => _camera;
        set => _camera = value;
    }
    
    public bool IsFreeze
    {
        get => _isFreeze;
        set => _isFreeze = value;
    }
    
    public bool IsHold
    {
        get => _isHold;
        set => _isHold = value;
    }

    public virtual void Init(Camera newCamera)
    {
        _camera = newCamera;
    }
    
    /// <summary>
    /// A frozen item cannot be picked up, but Released still clears the hold.
    /// </summary>
    protected override void Pressed()
    {
        if (_isFreeze)
            return;
        _isHold = true;
    }

    protected override void Released()
    {
        _isHold = false;
    }

    /// <summary>
    /// Runs only in edit mode: ticking the flag in the inspector refills both lists from all
    /// children and turns the flag off again.
    /// </summary>
    private void LateUpdate()
    {
        if (Application.isPlaying)
            return;
        
        if (_findAndFillSprites)
        {
            _findAndFillSprites = false;
            
            _svgCommonSprites = GetComponentsInChildren<SVGRenderer>().ToList();
            _commonSprites = GetComponentsInChildren<SpriteRenderer>().ToList();
        }
    }

    protected virtual void Update()
    {
        if (!_isHold || _isFreeze || _camera == null)
            return;
        
        // Using minus the camera's z as depth puts the pointer on the world plane z = 0 when the
        // camera looks along +z. Only x and y are copied, so the item keeps its own depth.
        var worldMousePos = _camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -_camera.transform.position.z));
        transform.position = new Vector3(worldMousePos.x, worldMousePos.y, transform.position.z);
    }

    /// <summary>
    /// The collider stays off for MovingDelay, 0.25 s, while the item slides to local (0, 0, -0.1).
    /// </summary>
    protected virtual void GoToOriginPosition()
    {
        SetColliderState(false);
        transform.DOLocalMove(new Vector3(0, 0, -.1f), MovingDelay).OnComplete(()=>
        { 
            SetColliderState(true);
        });
    }

    public void SetIconScale(float delay)
    {
        // A delay near zero snaps straight to IconSize. Otherwise the scale overshoots with
        // OutBack and the collider returns when the tween ends.
        if (Math.Abs(delay) < .0001f)
        {
            transform.localScale = IconSize;
            SetColliderState(true);
            return;
        }

        SetColliderState(false);
        
        transform.DOScale(IconSize, delay).SetEase(Ease.OutBack)
            .OnComplete(() =>
            {
                SetColliderState(true);
            });
    }

    #region Tutorial
    
    public TutorObjectType Type => TutorObjectType.Drag;
    public Vector3 Position => transform.position;
    
    public virtual void ShowTutorial(float holdTime)
    {
        
    }

    public virtual void HideTutorial()
    {

    }
    #endregion
}
