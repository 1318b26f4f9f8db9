/*
 * Drives the main-menu computer sequence. Init spawns the mini-game preview and starts the
 * scanning screen line. Move slides the computer in and chains map, spy-glass and lamp animations
 * through tween callbacks until the play button arrives. Teleport jumps straight to that
 * sequence's final layout. Init must run before Move or Teleport, since both touch the preview it
 * creates, and the end positions Teleport sets match where the animations finish.
 */
using System.Collections;
using DG.Tweening;
using SVGImporter;
using UnityEngine;
using Zenject;

public class DedusComputer : MonoBehaviour
{
    [Inject]
    private readonly CycleController _cycleController;

    [Inject]
    private readonly DiContainer _diContainer;

    [Inject]
    private readonly SoundManager _soundManager;

    [SerializeField]
    private Transform _map;

    [SerializeField]
    private Transform _spyGlass;

    [SerializeField]
    private GameObject _warningLamp;

    [SerializeField]
    private GameObject _playBtn;

    [SerializeField]
    private Transform _applianceWp;

    [SerializeField]
    private SVGRenderer _bigAttentionLamp;

    [SerializeField]
    private SpriteRenderer _smallAttentionLamp;

    [SerializeField]
    private Transform _screenLine;

    [SerializeField]
    private float _screenLineDelay;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private SpriteRenderer _sprSwitchChannel;

    private BaseAppliance _currentPreview;
    private Vector3 _screenLineStartPosition;

    public void Init()
    {
        "DedusPC Init".LogEditor(Color.cyan);
        // Throws InvalidCastException if the cycle's mini-game entry is not an ActMiniGame; the
        // preview path it returns is instantiated with injection under _applianceWp.
        var activeAct = (ActMiniGame)_cycleController.GameCycle[GameActionId.MiniGame];
        _currentPreview =
            _diContainer.InstantiatePrefabResourceForComponent<BaseAppliance>(activeAct.GetPreviewPath(), _applianceWp);

        ScreenLineLoop();
    }

    public void Move()
    {
        _soundManager.PlaySfx("s_mainMenu_tvStart");

        _warningLamp.SetActive(false);

        _spyGlass.transform.localPosition = new Vector3(7.7f, 4f, 0f);
        Invoke(nameof(PlayWiresPcAnim), 0.3f);
        _spyGlass.transform.localPosition = new Vector3(0f, 10f, 0f);
        // When the computer reaches local y 0 after 1 s, PlayMap starts the map pan and the
        // spy-glass scan together.
        transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutCirc)
            .OnComplete(PlayMap);

        // The preview is parked out of view at local y 50 until DetectAnim brings it back to 0.
        _currentPreview.transform.SetLocalY(50);
    }

    private void PlayWiresPcAnim()
    {
        _animator.SetTrigger("Active");
    }

    private void PlayMap()
    {
        PlaySpyGlass();
        var wps = new System.Collections.Generic.List<Vector3>()
        {
            new Vector3(-3, 0, 0),
            new Vector3(0, 3, 0),
            new Vector3(-1.5f, 1.5f, 0),
        };
        // Linear 3 s path ending at (-1.5, 1.5, 0), the same position Teleport sets directly.
        _map.DOLocalPath(wps.ToArray(), 3f, PathType.Linear);
    }

    private void PlaySpyGlass()
    {
        var wps = new System.Collections.Generic.List<Vector3>()
        {
            new Vector3(3, 7, 0),
            new Vector3(5, 0, 0),
            new Vector3(0, 0, 0)
        };
        _soundManager.PlaySfx("s_mainMenu_loupe", "", null, true);

        // After the 2 s path, a 0.5 s move to (3.85, 2) ends the scan; only then is the loupe
        // sound stopped by key and detection started.
        _spyGlass.DOLocalPath(wps.ToArray(), 2f).SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                _spyGlass.DOLocalMove(new Vector3(3.85f, 2f, 0), 0.5f).OnComplete(() =>
                {
                    _soundManager.StopSound(SoundKeyType.key, "s_mainMenu_loupe");
                    _soundManager.PlaySfx("s_mainMenu_scanEnd");
                    StartCoroutine(DetectAnim());
                });
            });
    }

    private IEnumerator DetectAnim()
    {
        var startColor = _bigAttentionLamp.color;

        // Three 0.5 s steps: i = 0 and 2 light the big lamp red, i = 1 the small one, and the
        // warning lamp toggles each step, so from Move's off state it ends on.
        for (var i = 0; i <= 2; i++)
        {
            _bigAttentionLamp.color = i % 2 == 0 ? Color.red : startColor;
            _smallAttentionLamp.color = i % 2 == 1 ? Color.red : startColor;

            _warningLamp.SetActive(!_warningLamp.active);

            yield return new WaitForSeconds(0.5f);
        }

        _smallAttentionLamp.color = Color.red;

        // The channel-switch sprite fades in to cover the moment the spy glass leaves and the
        // preview appears at 2.6 scale, then fades out.
        _sprSwitchChannel.SetAlpha(1, 0.25f);
        yield return new WaitForSeconds(0.25f);

        _spyGlass.DOLocalMoveY(10, 1);

        yield return new WaitForSeconds(0.25f);

        _currentPreview.transform.SetLocalY(0);
        _currentPreview.transform.DOScale(new Vector3(2.6f, 2.6f, 2.6f), 0);

        _sprSwitchChannel.SetAlpha(0, 0.25f);

        yield return new WaitForSeconds(0.5f);

        _soundManager.PlaySfx("s_heliAssemble_bgWhoosh");

        // The play button slides to its local origin last, about 2.5 s after DetectAnim starts.
        _playBtn.transform.DOLocalMove(Vector3.zero, 1).SetEase(Ease.OutQuint);
    }

    /// <summary>
    /// Applies the final state of the Move sequence instantly and without sounds; the menu uses it
    /// when the cycle is still in progress.
    /// </summary>
    public void Teleport()
    {
        _bigAttentionLamp.color = Color.red;
        _smallAttentionLamp.color = Color.red;
        _currentPreview.transform.SetLocalY(0);
        _spyGlass.transform.localPosition = new Vector3(0f, 10f, 0f);
        _map.transform.localPosition = new Vector3(-1.5f, 1.5f, 0);
        _currentPreview.transform.localScale = new Vector3(2.6f, 2.6f, 2.6f);
        _playBtn.transform.DOLocalMove(Vector3.zero, 0).SetEase(Ease.OutQuint);
        transform.localPosition = Vector3.zero;
    }

    private void ScreenLineLoop()
    {
        // Recaptured on every pass, but since the line is restored before each re-Invoke it stays
        // the first value.
        _screenLineStartPosition = _screenLine.transform.localPosition;
        // Sweeps down to y -3.3 over _screenLineDelay, snaps back and restarts 0.1 s later,
        // repeating indefinitely.
        _screenLine.DOLocalMoveY(-3.3f, _screenLineDelay).SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                _screenLine.transform.localPosition = _screenLineStartPosition;
                Invoke(nameof(ScreenLineLoop), 0.1f);
            });

        // Two yoyo legs of half the delay make the pulse last one sweep, e.g. a 2 s delay gives 1
        // s out and 1 s back.
        _screenLine.DOScaleY(1f, _screenLineDelay / 2).SetLoops(2, LoopType.Yoyo);
    }
}
