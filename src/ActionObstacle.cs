/*
 * Runs the shared flow of a staged obstacle in which the helicopter stops and the player aims and
 * fires a chosen tool. Init must come first: it stores the controller, input, player and camera
 * references that every later step uses. Execute freezes the helicopter and input, and
 * PrepareForAction then moves the player and camera into place and pops up the tool bar.
 * SelectTool attaches the tool and subscribes the press and release handlers, which aim through
 * TurnWpnRoot and fire. A subclass calls End when its goal is met; End tears this down and pans
 * the camera back, and its tween's completion runs Complete to release the helicopter.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class ActionObstacle : IObstacle
{
    [Inject]
    private readonly SoundManager _soundManager;
    
    [Header("Base parameters")]
    [SerializeField]
    protected List<BaseObstacleWeapon> Weapons;
    [SerializeField]
    protected Transform WeaponRoot;
    [SerializeField]
    protected Transform PlayerPosition;
    [SerializeField]
    protected Transform ToolBar;
    [SerializeField]
    protected Transform CamPosition;
    [SerializeField]
    protected ObstacleId ObstacleId;

    [SerializeField] 
    protected List<string> VoiceiverStart = new List<string>();

    [SerializeField] 
    protected List<string> VoiceoverComplete = new List<string>() { "v_simka_1", "v_simka_4" };

    public ObstacleId GetObstacleId => ObstacleId;
    public CycleController GetCycleController => CycleController;

    protected CycleController CycleController;
    protected HeliFlying HeliFlying;
    protected Camera Camera;
    protected bool IsEnd;

    private FlyInputController _flyInputController;
    private BaseObstacleWeapon _selectedTool;
    private tk2dCamera _tk2DCamera;
    /// <summary>
    /// Starts true, so TurnWpnRoot and LateUpdate do nothing until SelectTool clears it, and End
    /// sets it again.
    /// </summary>
    private bool _isFreezeWeapon = true;
    /// <summary>
    /// Local position of the hand IK target taken in SelectTool, so End can tween the hand back to
    /// it.
    /// </summary>
    private Vector3 _ikStartPos;

    protected FlyInputController FlyInputController => _flyInputController;

    /// <summary>
    /// Must run before Execute, since Execute and later steps dereference the references stored
    /// here. Each weapon gets this obstacle as its owner, and the tool bar starts hidden until
    /// PrepareForAction shows it.
    /// </summary>
    public void Init(CycleController cycleController, FlyInputController inputController,
        HeliFlying player, Camera cam, bool isEnd)
    {
        transform.localPosition = Vector3.zero;
        CycleController = cycleController;
        _flyInputController = inputController;
        HeliFlying = player;
        Camera = cam;
        _tk2DCamera = cam.GetComponent<tk2dCamera>();
        IsEnd = isEnd;

        if (Weapons.Count != 0)
        {
            foreach (var weapon in Weapons)
            {
                weapon.Init(this);
            }
        }
        if(ToolBar != null)
            ToolBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Locks the helicopter: physics goes kinematic, input is blocked and its collider is off, and
    /// heli and camera movement are frozen until Complete reverses each of these.
    /// </summary>
    public override void Execute()
    {
        HeliFlying.Rigidbody.isKinematic = true;
        _flyInputController.SetBlockState(true);
        _flyInputController.SetColliderState(false);
        HeliFlying.FreezeHeli = true;
        HeliFlying.CamFreeze = true;
        
       _soundManager.PlayVoice(VoiceiverStart.GetRandomItem());
       // Tweens the tk2d zoom to 1 over one second; UnscaleCamera later tweens it back to 1.15.
       DOTween.To(() => _tk2DCamera.ZoomFactor, (newSize) => _tk2DCamera.ZoomFactor = newSize, 1, 1f); 
       
        // Invoke schedules the staging on this object after 0.1 seconds, so it starts one step
        // after the freeze above.
        Invoke(nameof(PrepareForAction), 0.1f);
    }

    public virtual void SelectTool(BaseObstacleWeapon tool)
    {
        // Without a hand IK the hand is instead rotated in LateUpdate to follow WeaponRoot.
        if(HeliFlying.CurrentFlyFriend.HandIk != null)
        {
            // Saved before the move so End can return the hand to where it was.
            _ikStartPos = HeliFlying.CurrentFlyFriend.HandIk.localPosition;
            // Reaches the hand 10 units to the right of the character, keeping the IK's current
            // height and depth.
            HeliFlying.CurrentFlyFriend.HandIk.DOMove(new Vector3(HeliFlying.CurrentFlyFriend.transform.position.x + 10f,
                HeliFlying.CurrentFlyFriend.HandIk.transform.position.y, 
                HeliFlying.CurrentFlyFriend.HandIk.position.z), 1f).SetEase(Ease.InOutCubic);
        }
        
        _soundManager.PlaySfx("s_actionObstacle_toolChoosed");
        WeaponRoot.eulerAngles = Vector3.zero;
        // Turns back on the collider that Execute switched off.
        _flyInputController.SetColliderState(true);
        tool.transform.SetParent(HeliFlying.CurrentFlyFriend.WeaponPosition);
        // A zero-duration tween, so the tool is set to twice unit scale at once.
        tool.transform.DOScale(Vector3.one * 2, 0f);
        tool.transform.localEulerAngles = Vector3.zero;
        HeliFlying.CurrentFlyFriend.Animator.SetBool("IsCombat", true);
        tool.transform.localPosition = Vector3.zero;
        _selectedTool = tool;
        ToolBar.gameObject.SetActive(false);
        // These handlers stay attached until End removes them.
        _flyInputController.OnClick += OnPressed;
        _flyInputController.OnReleased += OnReleased;
        _isFreezeWeapon = false;
    }

    private void OnPressed()
    {
        TurnWpnRoot();

        // Continuous tools hold the IsShooting bool, which Update reads to keep aiming while held;
        // single-shot tools fire one ImpulseShoot trigger.
        if (_selectedTool.IsConstantShooting)
            HeliFlying.CurrentFlyFriend.Animator.SetBool("IsShooting", true);
        else
            HeliFlying.CurrentFlyFriend.Animator.SetTrigger("ImpulseShoot");
        
        _selectedTool.Shoot(_selectedTool.Target);
    }

    private void OnReleased()
    {
        // Only continuous tools set IsShooting on press, so only they need it cleared here.
        if (_selectedTool.IsConstantShooting)
            HeliFlying.CurrentFlyFriend.Animator.SetBool("IsShooting", false);
        
        _selectedTool.StopShooting();
    }

    private void PrepareForAction()
    {
        // With no tool bar assigned there is nothing to offer, so the player and camera stay where
        // Execute froze them.
        if (ToolBar == null)
            return;
        
        // Moves the helicopter to the stand point over two seconds but keeps its own z, so its
        // depth is unchanged.
        HeliFlying.transform.DOMove(new Vector3(PlayerPosition.position.x, PlayerPosition.position.y,
            HeliFlying.transform.position.z), 2f);
        // The tool bar appears only after the three-second camera pan ends, so the player can't
        // pick a tool mid-pan.
        Camera.transform.DOMoveX(CamPosition.position.x, 3f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            ToolBar.transform.localScale = Vector3.zero;
            ToolBar.gameObject.SetActive(true);
            ToolBar.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack);
            _soundManager.PlaySfx("s_actionObstacle_toolAppear");
        });
    }

    /// <summary>
    /// Assumes SelectTool already ran, since _selectedTool is stopped and shrunk here.
    /// </summary>
    protected void End()
    {
        _soundManager.PlayVoice(VoiceoverComplete.GetRandomItem());
        if(HeliFlying.CurrentFlyFriend.HandIk != null)
            HeliFlying.CurrentFlyFriend.HandIk.DOLocalMove(_ikStartPos, 2f).SetEase(Ease.InOutCubic);

        _selectedTool.StopShooting();
        _isFreezeWeapon = true;
        _flyInputController.OnClick -= OnPressed;
        _flyInputController.OnReleased -= OnReleased;

        HeliFlying.CurrentFlyFriend.Animator.SetBool("IsShooting", false);
        HeliFlying.CurrentFlyFriend.Animator.SetBool("IsCombat", false);
        _selectedTool.transform.DOScale(Vector3.zero, 0.5f);
        UnscaleCamera();

        // Pans the camera to five units ahead of the helicopter, and only when that two-second pan
        // completes is control given back.
        Camera.transform.DOMoveX(HeliFlying.transform.position.x + 5, 2f).
            OnComplete(Complete);
    }

    /// <summary>
    /// Undoes each of the locks set in Execute.
    /// </summary>
    protected void Complete()
    {
        HeliFlying.Rigidbody.isKinematic = false;
        _flyInputController.SetBlockState(false);
        _flyInputController.SetColliderState(true);
        HeliFlying.FreezeHeli = false;
        HeliFlying.CamFreeze = false;
    }

    protected void UnscaleCamera()
    {
        DOTween.To(() => _tk2DCamera.ZoomFactor, (newSize) => _tk2DCamera.ZoomFactor = newSize, 1.15f, 2f);
    }

    /// <summary>
    /// Aims the tool at the first touch. With no touch, mousePos stays at the world origin and that
    /// is aimed at.
    /// </summary>
    private void TurnWpnRoot()
    {
        if (_isFreezeWeapon)
            return;
            
        var mousePos = new Vector3();

        if (Input.touchCount != 0)
            mousePos = Camera.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 170));

        float x1 = WeaponRoot.transform.position.x;
        float y1 = WeaponRoot.transform.position.y;
        float x2 = mousePos.x;
        float y2 = mousePos.y;
        // Angle of the direction from the touch to WeaponRoot, converted to degrees in [0, 360)
        // below.
        double val = Math.Atan2(y1 - y2, x1 - x2) / Math.PI;

        val *= 180;

        if (val < 0)
            val += 360;

        // Keeps only touches to the right of the root, then adds 180 to point toward the touch.
        // Touch level to the right: atan2(0, negative) is 180, stays 180 and becomes 360, pointing
        // right. Touch straight above: -90 becomes 270, clamps to 240 and becomes 420, so 60
        // degrees up. Aim thus stays within 60 degrees of horizontal right.
        val = Mathf.Clamp((float)val, 120f, 240f);
        
        val+= 180;

        if (HeliFlying.CurrentFlyFriend.HandIk != null)
        {
            // The IK target is kept horizontally within ten units right of the camera's x, and z
            // is dropped.
            mousePos = new Vector3(Mathf.Clamp(mousePos.x,Camera.transform.position.x, Camera.transform.position.x + 10), mousePos.y, 0);
            
            
            HeliFlying.CurrentFlyFriend.HandIk.position = new Vector3(mousePos.x + _selectedTool.TargetOffset.x,
                mousePos.y + _selectedTool.TargetOffset.y,
                HeliFlying.CurrentFlyFriend.HandIk.position.z);
        }
        else
        {
            // The zero-duration tween sets the rotation at once.
            WeaponRoot.DORotate(new Vector3(0, 0, (float) val), 0f);
            // Without a hand IK the tool's target is the touch itself, offset as the IK target is.
            _selectedTool.Target = new Vector2(mousePos.x + _selectedTool.TargetOffset.x,
                mousePos.y + _selectedTool.TargetOffset.y);
        }
    }

    /// <summary>
    /// Runs after the Animator has posed the hand, so this rotation overrides the animation for
    /// that frame.
    /// </summary>
    private void LateUpdate()
    {
        if(HeliFlying.CurrentFlyFriend.HandIk != null)
            return;
            
        if(WeaponRoot != null && !_isFreezeWeapon)
            HeliFlying.CurrentFlyFriend.Hand.rotation = WeaponRoot.rotation;
    }

    private void Update()
    {
        // Nothing to aim until SelectTool has stored a tool.
        if (_selectedTool == null)
            return;
        
        // Continuous tools keep re-aiming every frame while the button is held; with a hand IK the
        // target is the IK target, without one TurnWpnRoot sets it.
        if (_selectedTool.IsConstantShooting && HeliFlying.CurrentFlyFriend.Animator.GetBool("IsShooting"))
        {
            TurnWpnRoot();
            
            if (HeliFlying.CurrentFlyFriend.HandIk != null)
                _selectedTool.Target = new Vector2(HeliFlying.CurrentFlyFriend.HandIk.position.x,
                    HeliFlying.CurrentFlyFriend.HandIk.position.y);
        }
    }
}
