/*
 * Drives one selectable friend button: it works out whether the friend is free, ad-gated or
 * subscription-only, shows the matching status icon or a rest countdown, and on tap selects the
 * friend, opens the full-version popup, or runs an ad first. Init sets _friendTypeId, and
 * UpdatePlayStatus and CheckPlayStatusLoop keep icons and timer in step with it. TryToPlay reaches
 * PlayWithSelectedFriend either directly or through CheckConnectionHandler and AdsCloseHandler.
 * The ad path shares _rewardRecieved and the cycle controller's CurrentFixiFriend with the ad
 * event handlers, so the friend is stored before any ad is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Anima2D;
using Common.ContentService;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;

public class ButtonCumFriend : AbstractButton
{
    #region Fields

    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly GameData _gameData;
    [Inject] private readonly PopupManager _popupManager;
    [Inject] private readonly IInternetConnection _internetConnection;
    [Inject] private readonly AdvertismentController _advertismentController;
    [Inject] private readonly IContentService _contentService;
    
    [SerializeField] private List<SpriteRenderer> _sprites;
    [SerializeField] private List<SpriteMeshInstance> _meshes;
    [SerializeField] private FixiFriendId _fiendId;
    [SerializeField] private TextMeshPro _tmpTimer;
    [SerializeField] private FriendTypeId _friendTypeId;
    [SerializeField] private List<PlayStatusIcon> _debugIcons;

    /// <summary>
    /// Maps each PlayStatus to its child icon object; each child icon needs a distinct PlayStatus
    /// or Dictionary.Add throws.
    /// </summary>
    private Dictionary<FriendTypeId, GameObject> _icons = new Dictionary<FriendTypeId, GameObject>();
    /// <summary>
    /// Set by RewardRecievedHandler and cleared before each rewarded ad, so only a reward from the
    /// current ad lets AdsCloseHandler start play.
    /// </summary>
    private bool _rewardRecieved;
    #endregion

    #region Events

    public event Action<FixiFriendId> OnSelect;

    #endregion

    public FixiFriendId FriendId => _fiendId;

    #region Properties

    /// <summary>
    /// True while fewer than FriendRestTime seconds have passed since this friend last played, and
    /// only for Ads or Free friends. Example: rest time 300, last play 100 s ago, so 100 &lt; 300
    /// and the friend rests.
    /// </summary>
    private bool FriendInRest
    {
        get
        {
            if (_contentService.IsUnlockAll)
            {
                return false;
            }

            if (_friendTypeId == FriendTypeId.Ads ||
                _friendTypeId == FriendTypeId.Free)
            {
                return (DateTime.Now - _gameData.FriendsData.LastPlayDateTime[_fiendId]).TotalSeconds <
                       _gameData.FriendsData.FriendRestTime;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Remaining rest is the rest time plus the negative seconds since last play. Example: rest
    /// 300, played 75 s ago gives 300 - 75 = 225, so 3 minutes 45 seconds, shown as "03 : 45".
    /// </summary>
    private string CalculateRestTimer
    {
        get
        {
            int time = _gameData.FriendsData.FriendRestTime +
                       Convert.ToInt32(
                           (_gameData.FriendsData.LastPlayDateTime[_fiendId] - DateTime.Now).TotalSeconds);

            var minutes = time / 60;
            int seconds = time - minutes * 60;

            return (minutes > 9 ? minutes.ToString() : ("0" + minutes)) + " : " +
                   (seconds > 9 ? seconds.ToString() : ("0" + seconds));
        }
    }
    
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // Init runs 0.5 s after Awake rather than inside it; the unlock-all and ads-disabled
        // handlers rerun it.
        Invoke(nameof(Init), 0.5f);
    }

    void Init()
    {
        // Unlock-all forces Free; an Ads friend also becomes Free when ads are off, so no ad flow
        // can start.
        _friendTypeId = _contentService.IsUnlockAll ? FriendTypeId.Free : _gameData.FriendsData.ProfitTypes[_fiendId];
        if (_friendTypeId == FriendTypeId.Ads && !_contentService.AdsEnabled)
        {
            _friendTypeId = FriendTypeId.Free;
        }
        
        // Icons are gathered only on the first call, so reruns from content events reuse the same
        // map.
        if (_icons.Count == 0)
        {
            _icons.Clear();
            _debugIcons.Clear();
            var icons = GetComponentsInChildren<PlayStatusIcon>().ToList();
            foreach (var icon in icons)
            {
                _icons.Add(icon.PlayStatus, icon.gameObject);
                _debugIcons.Add(icon);
            }
        }
        
        UpdatePlayStatus();
    }

    private void UpdatePlayStatus()
    {
        if (FriendInRest &&
            (_friendTypeId == FriendTypeId.Ads ||
             _friendTypeId == FriendTypeId.Free))
        {
            // While resting, the icons give way to the countdown loop, which calls back here once
            // the rest ends.
            CheckPlayStatusLoop();
        }
        else
        {
            foreach (var kv in _icons)
            {
                kv.Value.SetActive(kv.Key == _friendTypeId);

                if (kv.Key == _friendTypeId)
                {
                    $"{kv.Value.name} set active {kv.Key == _friendTypeId}".LogEditor(Color.cyan);
                }
            }

            _tmpTimer.transform.parent.gameObject.SetActive(false);
        }
    }

    private void CheckPlayStatusLoop()
    {
        if (FriendInRest)
        {
            if (!_tmpTimer.transform.parent.gameObject.active)
            {
                _tmpTimer.transform.parent.gameObject.SetActive(true);
            }

            _tmpTimer.text = CalculateRestTimer;
            foreach (var kv in _icons)
            {
                kv.Value.SetActive(false);
            }

            // Reschedules itself every 0.1 s until the rest ends, keeping the countdown text
            // current.
            Invoke(nameof(CheckPlayStatusLoop), 0.1f);
        } 
        else
        {
            if (_tmpTimer.transform.parent.gameObject.active)
            {
                _tmpTimer.transform.parent.gameObject.SetActive(false);
            }
            
            UpdatePlayStatus();
        }
    }

    private void PlayWithSelectedFriend()
    {
        // Raises OnSelect with the friend the callers stored in CurrentFixiFriend, then fades the
        // sprites and hides every status icon.
        OnSelect?.Invoke(_cycleController.CurrentFixiFriend);

        foreach (var spriteRenderer in _sprites)
        {
            spriteRenderer.SetAlpha(0, 0.5f);
        }

        foreach (var kv in _icons)
        {
            kv.Value.SetActive(false);
        }
    }

    private void TryToPlay()
    {
        // A resting friend opens the full-version popup instead of playing; a Free friend plays at
        // once, and any other type goes through the connection check to an ad.
        if (FriendInRest)
        {
            _popupManager.ShowPopup(PopupId.FullVersion);
        }
        else
        {
                if (_friendTypeId == FriendTypeId.Free)
                {
                    _cycleController.CurrentFixiFriend = _fiendId;
                    PlayWithSelectedFriend();
                }
                else
                {
                    _internetConnection.CheckConnection(CheckConnectionHandler, null, LostInternetMessage.watchAds);
                }
            
        }
    }

    private void CheckConnectionHandler()
    {
        // Rewarded ads are preferred over interstitials; with neither available nothing happens.
        // The friend is stored before Show so AdsCloseHandler on this button can match it.
        if (_advertismentController.IsAvailable(Advertisment.AdType.Rewarded))
        {
            _rewardRecieved = false;
            _cycleController.CurrentFixiFriend = _fiendId;
            _advertismentController.Show(Advertisment.AdType.Rewarded);
        }
        else if (_advertismentController.IsAvailable(Advertisment.AdType.Interstitial))
        {
            _cycleController.CurrentFixiFriend = _fiendId;
            _advertismentController.Show(Advertisment.AdType.Interstitial);
        }
    }

    #region Overrides

    protected override void ButtonAction()
    {
        if (_friendTypeId == FriendTypeId.Subscribe)
        {
            _popupManager.ShowPopup(PopupId.FullVersion);
        }
        else
        {
            TryToPlay();
        }
    }

    #endregion

    public void FindAndIncludeSprMeshes()
    {
        _meshes.Clear();
        _meshes = transform.GetComponentsInChildren<SpriteMeshInstance>().ToList();
    }

    public void Hide()
    {
            // Tweens each mesh's alpha linearly to 0 over 0.4 s, keeping its RGB.
            _meshes.ForEach(s =>
            {
                DOTween.To(() => s.color.a,
                        a => s.color = new Color(s.color.r, s.color.g, s.color.b, a), 0f, 0.4f)
                    .SetEase(Ease.Linear);
            });
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        
        // Each subscription is undone in OnDisable, so a disabled button ignores ad and content
        // events.
        _advertismentController.OnRewardRecieved += RewardRecievedHandler;
        _advertismentController.OnClosed += AdsCloseHandler;
        _contentService.OnUnlockAll += UnlockAllHandler;
        _contentService.OnAdsDisabled += AdsDisableHandler;
    }

    private void AdsCloseHandler(string adBehaviorId,Advertisment.AdType adType)
    {
          // An interstitial plays on close; a rewarded ad needs the reward. Either way this
          // button's friend must be the selected one, since every button gets OnClosed.
          if ((adType == Advertisment.AdType.Interstitial
            || adType == Advertisment.AdType.Rewarded && _rewardRecieved) && _cycleController.CurrentFixiFriend == _fiendId )
        {
            PlayWithSelectedFriend();
        }
    }

    private void RewardRecievedHandler(string adBehaviorId, string tag)
    {
        _rewardRecieved = true;
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        
        _advertismentController.OnRewardRecieved -= RewardRecievedHandler;
        _advertismentController.OnClosed -= AdsCloseHandler;
        _contentService.OnUnlockAll -= UnlockAllHandler;
        _contentService.OnAdsDisabled -= AdsDisableHandler;
    }

    /// <summary>
    /// Both content handlers rerun Init so the type and icons follow the new ads or unlock state.
    /// </summary>
    private void AdsDisableHandler()
    {
        Init();
    }

    private void UnlockAllHandler()
    {
        Init();
    }
    
}
