/*
 * Moves the player helicopter to the right while the button is held and steers it up or down
 * toward the pointer. Pressed starts a one-second ramp to _maxSpeed and a tilt. FixedUpdate
 * refills a countdown on every tick while the button is held; once the countdown runs out after
 * release, Stop eases the speed to zero over four seconds. The camera, ladder and engine sound
 * follow this state, and HeliContusion lowers the cap on the forward step for a while.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using Zenject;

public class HeliFlying : MonoBehaviour
{
    [Inject] private CycleController _cycleController;
    [Inject] private readonly SoundManager _soundManager;

    [SerializeField] private float _maxSpeed = 1f;
    /// <summary>
    /// Seconds the helicopter keeps accelerating after release before Stop runs.
    /// </summary>
    private float _delayBeforeStop = .5f;
    private float _inclinationAngle = -15f;
    private float _inclinationDelay = 3f;
    /// <summary>
    /// Cap on the forward step per tick. It starts at 180, far above the default _maxSpeed of 1, so
    /// at first it limits nothing.
    /// </summary>
    private float _clampSpeed = 180;
    
    [SerializeField] private Camera _camera;
    [SerializeField] private PlayerHeli _playerHeli;
    [SerializeField] private Transform _stairs;
    [SerializeField] private Transform _stairsChild;
    [SerializeField] private List<FlyFriend> _fiends;
    
    public FlyFriend CurrentFlyFriend;

    private float _currentSpeed;
    private Tween _tweenSpeed;
    private Tween _tweenEuler;
    private Tween _tweenYmove;
    private bool _camFreeze;
    private float _timeToStop;
    private bool _isHold;
    private bool _isAccelerate;
    private bool _freezeHeli;
    
    [NonSerialized]public Rigidbody Rigidbody;
    
    public PlayerHeli PlayerHeli
    {
        get { return _playerHeli; }
    }

    public bool CamFreeze
    {
        set { _camFreeze = value; }
    }

    /// <summary>
    /// While frozen, FixedUpdate skips all movement and Pressed is ignored.
    /// </summary>
    public bool FreezeHeli
    {
        set
        {
            _tweenYmove?.Kill();
            _freezeHeli = value;
        }
    }

    private void Start()
    {
        // Only the friend whose id matches the current one is shown; if none matches, this loop
        // does not set CurrentFlyFriend.
        _fiends.ForEach(f =>
        {
            f.gameObject.SetActive(f.FriendId == _cycleController.CurrentFixiFriend);
            if (f.FriendId == _cycleController.CurrentFixiFriend)
            {
                CurrentFlyFriend = f;
            }
        });

        Rigidbody = GetComponent<Rigidbody>();
        _playerHeli.LoadDetails();
        _playerHeli.RotateLoop();
        
        _soundManager.PlaySfx("s_heli_fly_strong", "", null, true, false);
        
        // Volume is set to 0 at once and then raised to 0.8 over half a second, so the engine loop
        // fades in.
        ChangeHeliVolume(0f);
        ChangeHeliVolume(.8f, .5f);
    }
    
    public void HideLadder(float delay)
    {
        _stairsChild.DOLocalMoveY(_stairsChild.localPosition.y + 3f, delay).SetEase(Ease.Linear);
    }
    
    public void ShowLadder(float delay)
    {
        _stairsChild.DOLocalMoveY(_stairsChild.localPosition.y - 3f, delay).SetEase(Ease.Linear);
    }
    
    public void HeliContusion(float delay)
    {
        // The cap always restarts from 0.5 and falls to 0.025 over delay. StopContusion runs 4 s
        // later and raises it from 0.05 to 1, so afterwards the cap stays at 1 rather than 180.
        DOTween.To(() => 0.5f, (float a) => _clampSpeed = a, 0.025f, delay);
        
        ChangeHeliVolume(1f, 0.5f);
        Invoke(nameof(StopContusion), 4f);
    }
    
    private void StopContusion()
    {
        ChangeHeliVolume(.8f, 0.5f);
        DOTween.To(() => 0.05f, (float a) => _clampSpeed = a, 1f, 2).SetEase(Ease.InCirc);
    }

    private void FixedUpdate()
    {
        _stairs.transform.position = transform.position;

        if (_currentSpeed < 0)
            _currentSpeed = 0;

        if (!_freezeHeli && _currentSpeed > 0.001f)
        {
            // Forward step per fixed tick is the current speed capped by _clampSpeed.
            transform.SetX(transform.position.x + Mathf.Clamp(_currentSpeed, 0, _clampSpeed));

            // The mouse position is projected 170 units into the scene and its height clamped to
            // -2..5. The helicopter moves up or down by half the current speed per tick, and only
            // when it is more than 0.2 units away from that height.
            var pointer = _camera.ScreenToWorldPoint(new Vector3(
                Input.mousePosition.x, 
                Input.mousePosition.y, 
                170));
            
            pointer = new Vector3(pointer.x, Mathf.Clamp(pointer.y, -2f, 5f), pointer.z);
            
            if (transform.localPosition.y > pointer.y && transform.localPosition.y - pointer.y > .2f)
                transform.SetY(transform.localPosition.y - _currentSpeed / 2);

            else if (transform.localPosition.y < pointer.y && pointer.y - transform.localPosition.y > .2f)
                transform.SetY(transform.localPosition.y + _currentSpeed / 2);
        }
        
        if (!_camFreeze)
        {
            // The camera keeps a fixed 5-unit lead on x, with y at 0 and z at -200, unless
            // CamFreeze is set.
            _camera.transform.position = new Vector3(transform.position.x + 5, 0, -200);
        }
        
        // Holding refills the countdown on every tick, so it drains only after release; e.g. with
        // 0.5 s and a 0.02 s fixed step, Stop fires about 25 ticks after release.
        if (_isHold)
            _timeToStop = _delayBeforeStop;

        if (_isAccelerate && _timeToStop <= 0)
            Stop();

        _timeToStop -= Time.fixedDeltaTime;
    }

    public void Pressed()
    {
        if (_freezeHeli)
            return;
        
        _timeToStop = _delayBeforeStop;
        _isHold = true;
        if (!_isAccelerate)
            Accelerate();
    }

    public void Released()
    {
        _isHold = false;
    }
    
    public void VisualInclination(float delay)
    {
        _tweenEuler?.Kill();
        // Tilts to 1.3 times the normal angle in half of delay and yoyos back once, so the whole
        // swing lasts delay.
        _tweenEuler = transform.DOLocalRotate(new Vector3(0, 0, _inclinationAngle * 1.3f), delay / 2).SetEase(Ease.InOutBack).SetLoops(2, LoopType.Yoyo);
    }
    
    private void Accelerate()
    {
        _isAccelerate = true;
        _tweenSpeed?.Kill();
        
        ChangeHeliVolume(.8f, .5f);
        
        // The ramp starts from the current speed, so pressing during Stop's ease-out continues
        // smoothly from that speed.
        _tweenSpeed = DOTween.To(() => _currentSpeed,
            (newSpeed) => _currentSpeed = newSpeed, _maxSpeed, 1f).SetEase(Ease.InOutCubic);

        _tweenEuler?.Kill();
        // After the first 3-second tilt to -15 degrees, OnComplete puts an endless sway between
        // -15 and -10.5 degrees into _tweenEuler, so a later Kill stops the sway too.
        _tweenEuler = transform.DOLocalRotate(new Vector3(0, 0, _inclinationAngle), _inclinationDelay).SetEase(Ease.OutBack).OnComplete(() =>
        {
            _tweenEuler = transform.DOLocalRotate(new Vector3(0, 0, _inclinationAngle * .7f), 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        });
    }

    private void Stop()
    {
        _isAccelerate = false;
        _tweenSpeed?.Kill();
        _tweenEuler?.Kill();

        ChangeHeliVolume(.5f, .5f);
        
        _tweenEuler = transform.DOLocalRotate(Vector3.zero, _inclinationDelay).SetEase(Ease.OutBack);
        _tweenSpeed = DOTween.To(() => _currentSpeed,
            (newSpeed) => _currentSpeed = newSpeed, 0f, 4f).SetEase(Ease.OutCubic);
    }
    
    private void ChangeHeliVolume(float volume, float time = 0)
    {
        _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_heli_fly_strong", volume, time);
    }
}
