/*
 * Acts as a scene button that, on Awake, instantiates the preview prefab given by the mini-game
 * action. If that action is finished, Start runs a timed sequence: a fade from white, a zoom from
 * 5 to 1, the DawLabel after 3 s, a random NPC 1 s later, and the Win popup after 3 s more.
 * Closing the Win popup may lead to the Rate popup before the next cycle action plays. Otherwise,
 * after 4 s the scene fades out and zooms to 5, then loads the fixing room.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class WatchApplianceController : AbstractButton
{
    [Inject]
    private readonly CycleController _cycleController;
    [Inject]
    private readonly LevelChanger _levelChanger;
    [Inject]
    private readonly PopupManager _popupManager;
    [Inject]
    private readonly DiContainer _diContainer;
    [Inject]
    private readonly RateController _rateController;

    [SerializeField]
    private tk2dCamera _camera;

    [SerializeField]
    private SpriteRenderer _blackFade;

    [SerializeField]
    private List<Npc2D> _npc2Ds;

    [SerializeField]
    private DawLabel _dawLabel;

    protected override void Awake()
    {
        base.Awake();
        ActMiniGame actionForFix = (ActMiniGame)_cycleController.GameCycle[GameActionId.MiniGame];
        _diContainer.InstantiatePrefabResourceForComponent<BaseAppliance>(actionForFix.GetPreviewPath());
    }

    private void Start()
    {
        if (_cycleController.GameCycle[GameActionId.MiniGame].State == ActionState.Finished)
        {
            StartCoroutine(WatchFixedApplianceAnimation());
            SetColliderState(false);
        } else
        {
            Invoke(nameof(GotoFixingScene), 4f);
        }
    }

    private IEnumerator WatchFixedApplianceAnimation()
    {
        // Starting at opaque white turns the alpha tween below into a fade-in from white.
        _blackFade.color = Color.white;

        DOTween.To(() => _blackFade.color.a, (newValue) => 
        {
            _blackFade.color = new Color(_blackFade.color.r, _blackFade.color.g, _blackFade.color.b, newValue);
        }, 0, 1f);

        _camera.ZoomFactor = 5;
        DOTween.To(() => _camera.ZoomFactor, (newValue) =>
        {
            _camera.ZoomFactor = newValue;
        }, 1, 2f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(3f);
        _dawLabel.Show();
        
        yield return new WaitForSeconds(1f);
        _npc2Ds.GetRandomItem().Show();

        yield return new WaitForSeconds(3f);
        NextLevel();
    }

    private void NextLevel()
    {
        // The handler stays subscribed until one of its paths unsubscribes it, so closing a Rate
        // popup shown from it is still handled.
        _popupManager.OnPopupClose += OnPopupClose;
        _popupManager.ShowPopup(PopupId.Win);
    }

    private void OnPopupClose(PopupId popupId)
    {
        if (popupId == PopupId.Win)
        {
            if (_rateController.IsVotingAvailable.Value) {
                // Rate is offered only after the first and fifth completed cycles, and only when
                // voting is available.
                if (_cycleController.CompletedCycleCount == 1 ||
                _cycleController.CompletedCycleCount == 5)
                {
                    _popupManager.ShowPopup(PopupId.Rate);
                    return;
                }
            }
            _popupManager.OnPopupClose -= OnPopupClose;
            _cycleController.PlayNextAction();
        }
        if (popupId == PopupId.Rate) {
            _popupManager.OnPopupClose -= OnPopupClose;
            _cycleController.PlayNextAction();
            return;
        }
    }

    private void GotoFixingScene()
    {
        // Disabling the collider keeps the button from being pressed again during the 2 s fade and
        // zoom before loading.
        SetColliderState(false);
        DOTween.To(() => _blackFade.color.a, (newValue) =>
        {
            _blackFade.color = new Color(_blackFade.color.r, _blackFade.color.g, _blackFade.color.b, newValue);
        }, 1, 2f);

        DOTween.To(() => _camera.ZoomFactor, (newValue) =>
        {
            _camera.ZoomFactor = newValue;
        }, 5, 2f).SetEase(Ease.Linear).OnComplete(()=> { _levelChanger.StartLoadLevel(LevelId.BaseFixingRoom); });
    }
}
