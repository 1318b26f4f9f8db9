/*
 * Scripts the garage cut-scenes with DOTween tweens and coroutines. GotoFriendScene runs Anim,
 * which hides the GUI, drops in the roof, lifts the cranes and slides in the chassis. It then
 * fades out the hull sprite and the idle propeller, flies the helicopter to a waypoint, teleports
 * it to the friend point, raises the camera and brings back the ladder and GUI. FlyToNextLevel
 * hangs the ladder on the helicopter and runs a second coroutine that fades in the engine loop,
 * raises the camera and flies to the gate waypoint. A debug-only on-screen button jumps the camera
 * straight up.
 */
using SVGImporter;
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Zenject;
using Random = UnityEngine.Random;

public class GarageAnimations : MonoBehaviour
{
    [Inject] private readonly CheatPanel _cheatPanel;
    [Inject] private readonly GameData _gameData;
    [Inject] private readonly SoundManager _soundManager;


    [SerializeField] Transform _cranes;
    [SerializeField] Transform _heli;
    [SerializeField] SVGRenderer _heliCarcasSprite;
    [SerializeField] SVGRenderer _heliPropellerIdle;
    [SerializeField] Transform _heliShadow;
    [SerializeField] SVGRenderer _heliShadowSvg;
    [SerializeField] PlayerHeli _playerHeli;
    [SerializeField] Transform _ladder;
    [SerializeField] Transform _camera;
    [SerializeField] Transform _heliGoWaypoint;
    [SerializeField] Transform _heliTeleportTofrendPoint;
    [SerializeField] Transform _heliGateWaypoint;

    [SerializeField] private GameObject _gui;
    public void GetUpHeli()
    {
        // A zero duration makes the ladder snap to local y 5 at once.
        _ladder.DOLocalMoveY(5, 0);
        _cranes.DOMoveY(_cranes.position.y + 1, 1f);
        _heliShadow.DOScale(new Vector3(1.2f, 3f, 1), 1f);
    }


    public void GotoFriendScene()
    {
        StartCoroutine(Anim());
    }

    private void SetRoof()
    {
        // Loads the roof prefab from Resources under the helicopter's roof node, starts it 10
        // units up and tweens it down over 0.5 s; the install sound plays only when that tween
        // completes.
        HeliPart part = Instantiate(Resources.Load<HeliPart>("HeliParts/Roofs/Roof"), _playerHeli.GetDetailNode(HeliPartId.Roof));
        part.transform.SetLocalY(10f);
        part.transform.DOLocalMoveY(0, 0.5f).OnComplete(() =>
        {
            _soundManager.PlaySfx("s_heliAssemble_partInstalled");
        });
        part.SetColliderState(false);
    }
    private void SetChassis()
    {
        HeliPart part = Instantiate(Resources.Load<HeliPart>("HeliParts/Chassis/Chassis"), _playerHeli.GetDetailNode(HeliPartId.Chassis));
        // Same pattern as the roof, except the chassis slides in from local x 20.
        part.transform.SetLocalX(20f);
        part.transform.DOLocalMoveX(0, 0.5f).OnComplete(() =>
        {
            _soundManager.PlaySfx("s_heliAssemble_partInstalled");
        });
        part.SetColliderState(false);
    }


    /// <summary>
    /// Timeline: 0.5 s, roof, 0.75 s, cranes, 0.75 s, chassis, 0.25 s, then 3.5, 0, 0, 1, 3, 0.5
    /// and 0.5 s of waits, so the GUI returns about 10.75 s after the start.
    /// </summary>
    private IEnumerator Anim()
    {
        _gui.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        SetRoof();

        yield return new WaitForSeconds(0.75f);

        GetUpHeli();

        yield return new WaitForSeconds(0.75f);

        SetChassis();

        yield return new WaitForSeconds(0.25f);
        DOTween.To(() => _heliCarcasSprite.color.a, newAlpha =>
        {
            _heliCarcasSprite.color = new Color(_heliCarcasSprite.color.r, _heliCarcasSprite.color.g, _heliCarcasSprite.color.b, newAlpha);
        }, 0, 0.5f).SetEase(Ease.Linear);

        // Detaching the helicopter before the cranes rise keeps its later world-space moves free
        // of its old parent's motion.
        _heli.SetParent(null);
        _cranes.DOMoveY(_cranes.position.y + 5, 1f);
                       

        // SetDelay(2) starts the propeller fade 2 s later, so it finishes 2.5 s after this line.
        DOTween.To(() => _heliPropellerIdle.color.a, newAlpha =>
        {
            _heliPropellerIdle.color = new Color(_heliPropellerIdle.color.r, _heliPropellerIdle.color.g, _heliPropellerIdle.color.b, newAlpha);
        }, 0, 0.5f).SetDelay(2).SetEase(Ease.Linear);

        _playerHeli.StartRotate();

        yield return new WaitForSeconds(3.5f);

        // Accelerates toward the waypoint over 3.5 s, then a zero-duration move teleports it to
        // the friend point.
        _heli.DOMove(_heliGoWaypoint.position, 3.5f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            _heli.DOMove(_heliTeleportTofrendPoint.position, 0f);
        });

        // WaitForSeconds(0) still defers the next step until a later frame.
        yield return new WaitForSeconds(0f);

        // Two yoyo loops tilt the helicopter to -20 degrees over 2.5 s and back again, 5 s in
        // total.
        _heli.transform.DOLocalRotate(new Vector3(0, 0, -20), 2.5f).SetEase(Ease.InOutBack).SetLoops(2, LoopType.Yoyo);

        yield return new WaitForSeconds(0f);

        DOTween.To(() => _heliShadowSvg.color.a, newAlpha =>
        {
            _heliShadowSvg.color = new Color(_heliShadowSvg.color.r, _heliShadowSvg.color.g, _heliShadowSvg.color.b, newAlpha);
        }, 0, 2f).SetEase(Ease.InCubic);

        yield return new WaitForSeconds(1f);

        _heliShadow.DOScale(new Vector3(4f, 10f, 1), 6f).SetEase(Ease.InCubic);

        yield return new WaitForSeconds(3f);

        _camera.DOMoveY(25, 1f);

        yield return new WaitForSeconds(0.5f);

        _ladder.DOLocalMoveY(0f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        _gui.SetActive(true);
    }

    public void FlyToNextLevel()
    {
        _gui.SetActive(false);
        // The camera is placed before the coroutine's first wait, so the new framing shows at
        // once.
        _camera.SetLocalX(40f);
        _camera.SetLocalY(5f);
        // Parenting the ladder to the helicopter makes it travel along during the flight.
        _ladder.SetParent(_heli);
        StartCoroutine(FlyToNextLevelYield());
    }

    private IEnumerator FlyToNextLevelYield()
    {
        yield return new WaitForSeconds(0.5f);
        _soundManager.PlaySfx("s_heli_fly_weak", "", null, true);
        // Setting the loop to volume 0 with no ramp, then ramping to 1 over 2.5 s, fades the
        // engine sound in.
        _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_heli_fly_weak", 0f, 0f);
        _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_heli_fly_weak", 1f, 2.5f);

        _camera.DOLocalMoveY(25, 6).SetEase(Ease.InSine);

        yield return new WaitForSeconds(1f);

        _heli.DOMove(_heliGateWaypoint.position, 5f).SetEase(Ease.InCubic);

        yield return new WaitForSeconds(4f);
        
        // The sound stops 5 s after the helicopter started its 5 s flight, fading out over 1 s.
        _soundManager.StopSound(SoundKeyType.key,"s_heli_fly_weak",1f);
    }
    private void OnGUI()
    {
        // Shown only in debug builds while the camera is at y 0; after either camera move to 25
        // the button disappears.
        if(Debug.isDebugBuild == false || _camera.transform.position.y != 0)
        {
            return;
        }
        GUIStyle style = GUI.skin.GetStyle("Button");

        style.fontSize = _cheatPanel.FontSize;

        // Placed one and a half button heights below the cheat panel's custom button position,
        // with the same width and height.
        if (GUI.Button(new Rect(_cheatPanel.CustomButtonPos.x, _cheatPanel.CustomButtonPos.y + _cheatPanel.CustomButtonPos.height * 1.5f, _cheatPanel.CustomButtonPos.width, _cheatPanel.CustomButtonPos.height), "Goto\nselect char", style))
        {
            _camera.DOMoveY(25, 0);
        }
    }
}
