/*
 * Runs the garage level on top of BaseGameController. It initialises the phase controller and may
 * offer a random VIP helicopter popup. When construction ends it either shows a push-notification
 * popup or starts the friend cut-scene; closing that popup also starts the cut-scene. Picking a
 * friend button shows the matching flying friend, disables every button's collider and opens the
 * preview. It also marks a started cycle action finished and schedules the fly-away at 2.5 s and
 * the next action at 8 s.
 */
using Common.ContentService;
using Games;
using PushNotifications;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class GarageController : BaseGameController
{
    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly GameData _gameData;
    [Inject] private readonly PopupManager _popupManager;
    [Inject] private readonly IContentService _contentService;
    [Inject] private readonly PushController _pushController;

    [SerializeField] private PhaseController _phaseController;
    [SerializeField] private GarageAnimations _animations;
    [SerializeField] private List<ButtonCumFriend> _fiendsOnStatment;
    [SerializeField] private List<FlyFriend> _flyFiends;
    [SerializeField] private FixiePreview _fixiePreview;

    protected override void Init()
    {
        base.Init();

        // Subscribing before Init means an end-of-construct raised during Init is still handled.
        _phaseController.OnEndConstruct += EndConstructHandler;
        _phaseController.Init();

        // The popup appears only when content is not fully unlocked and at least one cycle has
        // been completed.
        if (_contentService.IsUnlockAll == false
            && _cycleController.CompletedCycleCount > 0)
        {
            RewardHeliJson heliBySubscribe = _gameData.HeliPartsData.Where(h => h.IsVipHelicopter).ToList().GetRandomItem();
            // The integer Random.Range excludes its upper bound, so with 4 palettes the index is 0
            // to 3.
            _popupManager.ShowPopup(PopupId.NewHeliBySubscribe, null, HeliPartId.Cabine, heliBySubscribe, UnityEngine.Random.Range(0, heliBySubscribe.PalletesCount));
        }
    }

    private void EndConstructHandler()
    {
        // Removes itself on the first call, so a later end-of-construct event is ignored.
        _phaseController.OnEndConstruct -= EndConstructHandler;
     
        _phaseController.SwitchOffToolbar();

        if (_pushController.IsAvailable == false)
        {
            // The push popup appears only on the first and third completed cycle when push is
            // unavailable; the cut-scene then waits for PopupCloseHandler.
            if (_cycleController.CompletedCycleCount == 1 ||
                _cycleController.CompletedCycleCount == 3)
            {
                _popupManager.ShowPopup(PopupId.Push);
                return;
            }
        }

        _animations.GotoFriendScene();
    }

    private void OnEnable()
    {
        _popupManager.OnPopupClose += PopupCloseHandler;
        _fiendsOnStatment.ForEach(f => f.OnSelect += OnSelectFriendHandler);
    }

    private void PopupCloseHandler(PopupId popupId)
    {
        if(popupId == PopupId.Push)
        {
            _animations.GotoFriendScene();
        }
    }

    private void OnDisable()
    {
        _popupManager.OnPopupClose -= PopupCloseHandler;
        _fiendsOnStatment.ForEach(f => f.OnSelect -= OnSelectFriendHandler);
    }

    private void OnSelectFriendHandler(FixiFriendId id)
    {
        // Stays null if no button matches the id, and that null goes to the preview; if several
        // match, the last one wins.
        ButtonCumFriend selectedFriend = null;

        foreach (var friend in _flyFiends)
        {
            if (friend.FriendId == id)
            {
                friend.gameObject.SetActive(true);
            }
        }

        foreach (var f in _fiendsOnStatment)
        {
            if (f.FriendId == id)
            {
                selectedFriend = f;
            }
            f.SetColliderState(false);
        }

        _fixiePreview.Init(selectedFriend);

        // Only the first Started action in enumeration order is finished.
        foreach (var item in _cycleController.GameCycle)
        {
            if (item.Value.State == ActionState.Started)
            {
                item.Value.State = ActionState.Finished;
                break;
            }
        }      

        Invoke(nameof(HidePreview), 2.5f);
        Invoke(nameof(ChangeLevelYield), 8);
    }
    private void HidePreview()
    {
        _animations.FlyToNextLevel();
        _fixiePreview.HidePreview();
    }
    private void ChangeLevelYield()
    {
        _cycleController.PlayNextAction();
    }
}
