/*
 * Circuit part that moves through the break states of the fixing mini-game. Break turns a working
 * part broken, swaps its visuals and wraps it in a new socket node. Releasing a part that is not
 * being installed either sends it into the trash box it overlaps or grabs it into the
 * broken-components bucket. A part in Installion snaps to a nearby free socket of its type while
 * dragged and is attached there on release. The Show/Hide methods run the tweened solder, screw
 * and dirt steps of a repair, and ShowTutorial sends a faded copy toward a matching socket.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SVGImporter;
using UnityEngine;

public class RadioComponent : BaseBreakable
{
    [SerializeField] private GameObject _breakObj;
    [SerializeField] private GameObject _cleanObj;
    [SerializeField] private GameObject _staticObj;
    [SerializeField] private ComponentId _componentId;
    [SerializeField] private List<SpriteRenderer> _solderSpots;
    [SerializeField] private List<Transform> _bolts;
    [SerializeField] private List<SVGRenderer> _dirt;
    [SerializeField] private ParticleSystem _solderingParticles;
    [SerializeField] private List<SVGRenderer> _svgSprites;
    /// <summary>
    /// A random one of these voice lines plays on each successful attach.
    /// </summary>
    [SerializeField] protected List<string> _voiceover = new List<string>
        {"v_dedus_1", "v_dedus_2", "v_nolik_15", "v_nolik_10", "v_nolik_11", "v_simka_1"};
    private bool _isCollideTrash;
    private TrashBox _trashBox;
    private Transform _mySocket;
    [SerializeField] private Transform _myNewSocket;
    private bool _isAttached;
    /// <summary>
    /// Snap radius in world units, measured in the x-y plane from the pointer to a socket.
    /// </summary>
    private float _minDistanceToAttach = 2.2f;
    private Tween _pulsingTween;
    public ComponentNode SocketNode;
    private float _maxLifePoints = 3f;
    private Tween _bringTween;
    private RadioComponent _spirit;

    public ComponentId Type => _componentId;

    /// <summary>
    /// Sets the soldering particle size only when particles are assigned.
    /// </summary>
    private void Start()
    {
        if (_solderingParticles != null)
        {
            var main = _solderingParticles.main;
            main.startSize = 0.35f;
        }
    }

    /// <summary>
    /// Each solder spot's green and blue tween from 1 to 0.35 over 1 s, then its alpha fades from 1
    /// to 0 over 1 s.
    /// </summary>
    public void HideSolder()
    {
        FixingController.FreezeCamMoving = true;
        foreach (var spr in _solderSpots)
            DOTween.To(() => 1f, r =>
            {
                spr.color = new Color(spr.color.r, r, r,
                    spr.color.r);
            }, 0.35f, 1f).OnComplete(() =>
            {
                DOTween.To(() => 1f, a =>
                {
                    spr.color = new Color(spr.color.r, spr.color.g,
                        spr.color.b, a);
                }, 0f, 1f);
            });
    }

    /// <summary>
    /// Spots fade in as white over 1.5 s, the part turns to its new socket's rotation and the
    /// soldering particles started on attach stop; _myNewSocket must be set.
    /// </summary>
    public void ShowSolder()
    {
        FixingController.FreezeCamMoving = true;
        foreach (var spr in _solderSpots)
            DOTween.To(() => 0f, a => { spr.color = new Color(1f, 1f, 1f, a); }, 1f, 1.5f);

        transform.DORotate(_myNewSocket.eulerAngles, 0.5f);
        if (_solderingParticles != null)
            _solderingParticles.Stop();
    }

    /// <summary>
    /// Each bolt spins two full turns about its local back axis over 1.25 s, easing out, and is
    /// hidden when the spin ends.
    /// </summary>
    public void HideScrews()
    {
        FixingController.FreezeCamMoving = true;
        foreach (var bolt in _bolts)
            bolt.DOLocalRotate(Vector3.back * 720, 1.25f, RotateMode.LocalAxisAdd).SetEase(Ease.OutCirc).OnComplete(
                () => { bolt.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Only the alpha fades, over 2 s; the dirt objects stay active.
    /// </summary>
    public void HideDirt()
    {
        foreach (var spr in _dirt)
            DOTween.To(() => 1f, r =>
            {
                spr.color = new Color(spr.color.r, spr.color.g,
                    spr.color.b, r);
            }, 0f, 2f);
    }

    /// <summary>
    /// The reverse of HideScrews: bolts reappear and spin two turns the other way over 1.5 s while
    /// the part turns to the socket's rotation.
    /// </summary>
    public void ShowScrews()
    {
        transform.DORotate(_myNewSocket.eulerAngles, 0.5f);
        FixingController.FreezeCamMoving = true;
        foreach (var bolt in _bolts)
        {
            bolt.gameObject.SetActive(true);
            bolt.DOLocalRotate(Vector3.forward * 720, 1.5f, RotateMode.LocalAxisAdd).SetEase(Ease.OutCirc);
        }
    }

    /// <summary>
    /// Every part starts working and frozen. Through SetState, listeners learn of Fixed 0.1 s after
    /// Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        SetState(BreakState.Fixed);
        _cleanObj.SetActive(true);
        _breakObj.SetActive(false);
        foreach (var go in _dirt)
            go.gameObject.SetActive(false);
        IsFreeze = true;
    }

    /// <summary>
    /// Reading Break changes the part. On NONE or Dirty it returns false and does nothing;
    /// otherwise it breaks the part and returns true, and each further read wraps it in one more
    /// node.
    /// </summary>
    public bool Break
    {
        get
        {
            if (State == BreakState.NONE || State == BreakState.Dirty)
                return false;

            // The optional static piece stays with the old parent, nudged 0.1 along local z.
            if (_staticObj != null)
            {
                _staticObj.SetActive(true);
                _staticObj.transform.SetParent(transform.parent);
                _staticObj.transform.SetLocalZ(_staticObj.transform.localPosition.z + 0.1f);
            }

            _cleanObj.SetActive(false);
            _breakObj.SetActive(true);

            // A new empty object, placed at this part, becomes the socket node holding it.
            var node = new GameObject();
            // Parenting under the part without keeping world position gives the node the part's
            // exact pose. Moving the node to the part's parent keeps that pose, so the socket sits
            // where the part was.
            node.transform.SetParent(transform, false);
            node.name = gameObject.name + "Node";
            node.transform.SetParent(transform.parent);
            transform.parent = node.transform;
            SocketNode = node.AddComponent<ComponentNode>();
            _mySocket = node.transform;
            // ShowTutorial matches sockets by this type, so the socket accepts parts with the same
            // component id.
            SocketNode.Type = _componentId;
            SetState(BreakState.Broken);

            SocketNode.IsContainBreakComponent = true;
            // A random number from 0 to 100 is appended to the name. The delayed state event fires
            // after this, so an animation component on this object builds its sound tag from the
            // new name.
            gameObject.name = gameObject.name + UnityEngine.Random.RandomRange(0f, 100f);
            return true;
        }
    }

    /// <summary>
    /// Dirt appears and the part needs the sponge as its tool from now on.
    /// </summary>
    public void Pollute()
    {
        foreach (var go in _dirt)
            go.gameObject.SetActive(true);
        SetState(BreakState.Dirty);
        FixingToolId = ToolId.Sponge;
    }

    /// <summary>
    /// Restores the clean look without changing the break state.
    /// </summary>
    public void Refresh()
    {
        _breakObj.SetActive(false);
        if (_dirt != null)
            foreach (var go in _dirt)
                go.gameObject.SetActive(false);
        _cleanObj.SetActive(true);
    }

    /// <summary>
    /// Acts only while the part is held, not frozen and has a camera. In Installion the pointer is
    /// projected at depth 170. The first matching socket within 2.2 units snaps the part. For
    /// example, pointer (1,1) and socket (2.5,2) are about 1.8 apart, so it snaps.
    /// </summary>
    protected override void Update()
    {
        if (IsHold && !IsFreeze && Camera != null)
        {
            if (State == BreakState.Installion)
            {
                var mousePos = Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
                    Input.mousePosition.y, 170));
                _isAttached = false;
                foreach (var node in FixingController.GetSocketsByType(this))
                {
                    // A null socket ends this frame's update, leaving the part where it is.
                    if (node == null)
                        return;

                    if (Math.Sqrt(Math.Pow(mousePos.x - node.transform.position.x, 2)
                                  + Math.Pow(mousePos.y - node.transform.position.y, 2)) < _minDistanceToAttach)
                    {
                        _myNewSocket = node.transform;
                        _isAttached = true;
                        break;
                    }
                }

                if (!_isAttached)
                {
                    // Away from any socket, a pending snap tween is dropped and the part follows
                    // the pointer plus HoldOffset.
                    _bringTween?.Kill();
                    transform.position = mousePos + HoldOffset;
                }
                else
                {
                    // While snapped, each frame starts a new 0.2 s move toward the socket and
                    // resets scale and rotation to the socket's.
                    _bringTween = transform.DOMove(_myNewSocket.position, 0.2f);
                    transform.localScale = Vector3.one;
                    transform.rotation = _myNewSocket.rotation;
                }
            }
            else
                transform.position = Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x + HoldOffset.x,
                    Input.mousePosition.y + HoldOffset.y, -Camera.transform.position.z - 15));
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // During Installion the trash box is ignored, so the overlap flag keeps its last value.
        if (State == BreakState.Installion)
            return;

        var trash = other.GetComponent<TrashBox>();
        if (trash != null)
        {
            _isCollideTrash = true;
            _trashBox = trash;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (State == BreakState.Installion)
            return;
        if (other.GetComponent<TrashBox>() != null)
        {
            _isCollideTrash = false;
        }
    }

    protected override void Pressed()
    {
        _pulsingTween?.Kill();
        // The part stops pulsing and takes the hold size, 1.5 times larger when Stolen. Only
        // Stolen or Installion parts go on to the base press handling.
        transform.DOScale(State == BreakState.Stolen ? HoldSize * 1.5f : HoldSize, MovingDelay);
        if (State == BreakState.Stolen || State == BreakState.Installion)
            base.Pressed();
    }

    protected override void Released()
    {
        // Frozen parts ignore release, including installed parts and parts not yet grabbed.
        if (IsFreeze)
            return;

        base.Released();

        if (State == BreakState.Installion)
        {
            if (_isAttached)
            {
                _soundManager.PlayVoice(_voiceover.GetRandomItem());
                transform.DOLocalRotate(
                    new Vector3(transform.localRotation.x, transform.localRotation.y,
                        transform.localRotation.z + 10f), 0.1f);
                transform.SetParent(_myNewSocket);
                if (_solderingParticles != null)
                    _solderingParticles.Play();
                // The state is set before RefreshState because _state changes at once, so the
                // controller already sees Installed.
                SetState(BreakState.Installed);
                IsFreeze = true;
                FixingController.RefreshState();
                transform.localScale = Vector3.one;
                transform.DOScale(Vector3.one, MovingDelay);
            }
            else
            {
                StringExtensions.LogEditor("SetScale Iconsize", Color.blue);
                // Without a socket, the part shrinks back to icon size and slides to its parent's
                // local origin.
                transform.DOScale(IconSize, MovingDelay);
                _bringTween?.Kill();
                transform.DOLocalMove(V3Zero, 0.25f);
            }
        }
        else
        {
            if (_isCollideTrash)
            {
                transform.DOScale(IconSize, MovingDelay);
                // Installion is set at once so the trigger handlers stop reacting while the part
                // flies into the box.
                SetState(BreakState.Installion);
                transform.DOMove(_trashBox.transform.position, 0.25f).OnComplete(OnTrashedEnd);
            }
            else
                Grab();
        }
    }

    /// <summary>
    /// After the flight the part drops 4 units, is let go and hidden, and the trash box is moved
    /// back.
    /// </summary>
    private void OnTrashedEnd()
    {
        transform.SetY(transform.position.y - 4f);
        IsHold = false;
        SetState(BreakState.Installion);
        gameObject.SetActive(false);
        FixingController.MoveTrashBox(false);
    }

    /// <summary>
    /// Takes a broken part out of its socket into the bucket. It is unfrozen so it can be dragged
    /// and pulses from scale 1.35 to 1.5 times the hold size until pressed. The UI is locked and
    /// the trash box is brought in.
    /// </summary>
    public void Grab()
    {
        SetState(BreakState.Stolen);
        IsFreeze = false;
        IsHold = false;
        transform.SetParent(FixingController.BrokenComponentsBucket);
        transform.localScale = Vector3.one * 1.35f;
        _pulsingTween?.Kill();
        _pulsingTween =
            transform.DOScale(HoldSize * 1.5f, MovingDelay * 3).SetLoops(-1, LoopType.Yoyo);
        GoToOriginPosition();
        FixingController.UiLock(true);
        FixingController.MoveTrashBox(true);
    }

    /// <summary>
    /// Only the first free active node of this type gets a ghost, and with none nothing happens.
    /// The copy loses its animation component and sits 1 unit lower on z. Visible sprites go to 0.4
    /// alpha, faint ones to 0. The copy glides and scales over showTime.
    /// </summary>
    public override void ShowTutorial(float showTime)
    {
        foreach (var node in FixingController.ActiveNodes)
        {
            if (!node.IsFree || node.Type != _componentId)
                continue;
            var spirit = _spirit = UnityEngine.Object.Instantiate(this, null);
            UnityEngine.Object.Destroy(_spirit.GetComponent<AbstractRadioComponentAnimation>());
            _spirit.transform.position = transform.position;
            _spirit.transform.SetZ(_spirit.transform.position.z - 1f);
            _spirit.transform.localScale = transform.localScale;
            _spirit.SetColliderState(false);
            foreach (var sprite in _spirit._svgSprites)
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b,
                    sprite.color.a > 0.1f ? 0.4f : 0f);
            _spirit.transform.DOMove(new Vector3(node.transform.position.x, node.transform.position.y,
                    _spirit.transform.position.z), showTime)
                .OnComplete(() => { Destroy(spirit.gameObject); });
            _spirit.transform.DOScale(HoldSize, showTime);
            return;
        }
    }

    public override void HideTutorial()
    {
        // Removes only the most recent ghost, if it still exists.
        if (_spirit != null)
            Destroy(_spirit.gameObject);
    }
}
