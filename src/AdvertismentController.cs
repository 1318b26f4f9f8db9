/*
 * Wraps one injected IAdBehavior, re-raises its events as the controller's own events on the Unity
 * main thread, and gates ad display on the content service's AdsEnabled flag. Initialize
 * subscribes to the behavior's events and starts initialization. If a type named
 * Advertisment.Mediation.MediationAdBehavior can be resolved, Init waits for a working internet
 * connection, checking again every 5 seconds. Otherwise Init runs at once. The two-type Show tries
 * the first ad type through a short-lived AdShowingHandler and falls back to the second type when
 * the first reports a failed show. Dispose removes exactly the subscriptions Initialize added.
 */
using Advertisment;
using Common.ContentService;
using System;
using UnityEngine;
using Zenject;

/// <summary>
/// Watches a single Show call on the shared behavior: it subscribes just before showing and
/// unsubscribes on the first showed or failed event carrying its own ad type.
/// </summary>
public class AdShowingHandler
{
    private readonly IAdBehavior _adBehavior;
    private readonly AdType _adType;
    private readonly string _tag;
    /// <summary>
    /// Called only on a failed show of the matching ad type, with the behavior, type and tag this
    /// handler was built with.
    /// </summary>
    private readonly Action<IAdBehavior, AdType, string> _adFailedShowed;

    public AdShowingHandler(IAdBehavior adBehavior, AdType adType, string tag, Action<IAdBehavior, AdType, string> adFailedShowed)
    {
        _adBehavior = adBehavior;
        _adType = adType;
        _tag = tag;
        _adFailedShowed = adFailedShowed;
    }

    /// <summary>
    /// Subscribing before calling Show means an event the behavior raises synchronously inside Show
    /// is still caught.
    /// </summary>
    public void Show()
    {
        SubscribeEvents();
        _adBehavior.Show(_adType, _tag);
    }

    private void SubscribeEvents()
    {
        _adBehavior.OnShowed += ShowedAdHandler;
        _adBehavior.OnFailedShowed += FailedShowedAdHandler;
    }

    private void UnsubscribeEvents()
    {
        _adBehavior.OnShowed -= ShowedAdHandler;
        _adBehavior.OnFailedShowed -= FailedShowedAdHandler;
    }

    /// <summary>
    /// Events for other ad types are ignored and the handler stays subscribed. Until a matching
    /// event arrives, the behavior's delegate list keeps this handler alive.
    /// </summary>
    private void ShowedAdHandler(string adBehaviorId, AdType adType)
    {
        if (adType != _adType)
            return;

        UnsubscribeEvents();
    }

    private void FailedShowedAdHandler(string adBehaviorId, AdType adType)
    {
        if (adType != _adType)
            return;

        // Unsubscribing before the callback runs means a callback that starts another show cannot
        // reach this handler a second time.
        UnsubscribeEvents();
        _adFailedShowed?.Invoke(_adBehavior, _adType, _tag);
    }
}

public class AdvertismentController : MonoBehaviour, IInitializable, IDisposable
{
    [Inject]
    private readonly IDebugService _debugService;
    [Inject]
    private readonly IInternetConnection _internetConnection;
    [Inject]
    private readonly IContentService _contentService;
    [Inject]
    private readonly IAdBehavior _masterAdBehavior;

    /// <summary>
    /// Becomes true only inside Init, so it stays false while the connection retry loop is still
    /// waiting.
    /// </summary>
    public bool IsInitialized { get; private set; }

    public void Initialize()
    {
        // Runs before any subscription, so the helper behind UnityThreadHelper.Dispatcher exists
        // before a handler can try to dispatch to it.
        UnityThreadHelper.EnsureHelper();
        _masterAdBehavior.OnAdvertismentInit += AdvertismentInitHandler;
        _masterAdBehavior.OnClicked += ClickedHandler;
        _masterAdBehavior.OnClosed += ClosedHandler;
        _masterAdBehavior.OnFailedLoad += FailedLoadHandler;
        _masterAdBehavior.OnFinished += FinishedHandler;
        _masterAdBehavior.OnLoaded += LoadedHandler;
        _masterAdBehavior.OnShowed += ShowedHandler;
        _masterAdBehavior.OnFailedShowed += FailedShowedHandler;
        _masterAdBehavior.OnRewardRecieved += RewardRecievedHandler;
        // Only the resolvability of this type name decides between the connection-gated path and
        // immediate initialization.
        if (System.Type.GetType("Advertisment.Mediation.MediationAdBehavior") != null)
        {
            CheckInternetConnectionYield();
        }
        else
        {
            Init();
        }
    }

    public void Dispose()
    {
        _masterAdBehavior.OnAdvertismentInit -= AdvertismentInitHandler;
        _masterAdBehavior.OnClicked -= ClickedHandler;
        _masterAdBehavior.OnClosed -= ClosedHandler;
        _masterAdBehavior.OnFailedLoad -= FailedLoadHandler;
        _masterAdBehavior.OnFinished -= FinishedHandler;
        _masterAdBehavior.OnLoaded -= LoadedHandler;
        _masterAdBehavior.OnShowed -= ShowedHandler;
        _masterAdBehavior.OnFailedShowed -= FailedShowedHandler;
        _masterAdBehavior.OnRewardRecieved -= RewardRecievedHandler;
    }

    /// <summary>
    /// On success the connection check calls Init. On failure, Unity's Invoke reschedules this same
    /// method by name after 5 seconds, with no retry limit. The nameof keeps that string in step
    /// with the method name.
    /// </summary>
    private void CheckInternetConnectionYield()
    {
        _internetConnection.CheckConnection(() => Init(), () =>
        {
            Invoke(nameof(CheckInternetConnectionYield), 5f);
        }, LostInternetMessage.none);
    }

    /// <summary>
    /// Raises OnAdvertismentInit with "Master" directly, separately from the ids the behavior later
    /// reports through AdvertismentInitHandler. Being public, Init can be called again, and each
    /// call re-runs the behavior's Init.
    /// </summary>
    public void Init()
    {
        DebugMessage("AdvertismentController start initiating...");
        _masterAdBehavior.Init();
        IsInitialized = true;
        OnAdvertismentInit?.Invoke("Master");
    }

    private bool CheckAdBehavior()
    {
        return _masterAdBehavior != null;
    }

    public bool IsAvailable(AdType adType)
    {
        // None always counts as available, even when no behavior is injected.
        if (adType == AdType.None)
            return true;

        return CheckAdBehavior() && _masterAdBehavior.IsAvailable(adType);
    }

    /// <summary>
    /// Returns silently when ads are disabled; ShowForced skips that check.
    /// </summary>
    public void Show(AdType adType, string tag = "")
    {
        if (!_contentService.AdsEnabled)
            return;

        ShowForced(adType, tag);
    }

    public void ShowForced(AdType adType, string tag = "")
    {
        // None and Banner are dropped without logging, as is the call when no behavior is
        // injected.
        if (adType == AdType.None || adType == AdType.Banner || !CheckAdBehavior())
            return;
        _masterAdBehavior.Show(adType, tag);
    }

    /// <summary>
    /// Example: with rewarded available, the first type is shown through a handler, and if the
    /// handler sees a failed show for it, the second type is shown when available. If the first
    /// type is unavailable, the second is shown directly with no further fallback.
    /// </summary>
    public void Show(AdType adType1, AdType adType2, string tag = "")
    {
        if (!_contentService.AdsEnabled || !CheckAdBehavior())
            return;

        // Invalid types are logged as an exception but nothing is thrown; the call just returns.
        if (adType1 == AdType.None || adType2 == AdType.None || (adType1 == AdType.Banner || adType2 == AdType.Banner))
        {
            Debug.LogException(new System.Exception("Метод Show(AdType adType1, AdType adType2, string tag) не поддерживает баннера!"));
            return;
        }

        // Identical types are only logged, and the method still goes on to try them.
        if (adType1 == adType2)
        {
            Debug.LogException(new System.Exception("Метод Show(AdType adType1, AdType adType2, string tag) не поддерживает одинковые AdType"));
        }

        if (_masterAdBehavior.IsAvailable(adType1))
        {
            ShowAdWithFailedCallback(adType1, tag, () =>
            {
                // Runs after the failure event, so availability is checked again at that moment.
                // Show(adType2) also re-checks AdsEnabled.
                if (_masterAdBehavior.IsAvailable(adType2))
                    Show(adType2, tag);
            });
        }
        else if (_masterAdBehavior.IsAvailable(adType2))
        {
            Show(adType2, tag);
        }
    }

    /// <summary>
    /// Adapts the handler's three-argument failure callback to a parameterless action. The handler
    /// is not stored and stays alive only through its subscription to the behavior.
    /// </summary>
    private void ShowAdWithFailedCallback(AdType adType, string tag, Action failedShowedCallback)
    {
        AdShowingHandler handler = new AdShowingHandler(_masterAdBehavior, adType, tag, (IAdBehavior adBehavior, AdType type, string adTag) =>
        {
            failedShowedCallback?.Invoke();
        });
        handler.Show();
    }

    #region CALLBACKS

    /// <summary>
    /// This handler and the ones below may be called off the main thread. Each one dispatches to
    /// the main thread, logs, and re-raises with the same arguments, so subscribers can touch Unity
    /// objects.
    /// </summary>
    private void AdvertismentInitHandler(string adBehaviorId)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            DebugMessage($"{adBehaviorId} initialized");
            OnAdvertismentInit?.Invoke(adBehaviorId);
        });
    }

    private void LoadedHandler(string adBehaviorId, AdType adType)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            DebugMessage($"{adBehaviorId} on loaded: {adType.ToString()}");
            OnLoaded?.Invoke(adBehaviorId, adType);
        });
    }

    private void FailedLoadHandler(string adBehaviorId, AdType adType, string error)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            DebugMessage($"{adBehaviorId} on failed load: {adType.ToString()} with error: {error}");
            OnFailedLoad?.Invoke(adBehaviorId, adType);
        });
    }

    private void ClosedHandler(string adBehaviorId, AdType adType)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            DebugMessage($"{adBehaviorId} on closed: {adType.ToString()}");
            OnClosed?.Invoke(adBehaviorId, adType);
        });
    }

    private void FinishedHandler(string adBehaviorId, AdType adType)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            DebugMessage($"{adBehaviorId} on finished: {adType.ToString()}");
            OnFinished?.Invoke(adBehaviorId, adType);
        });
    }

    private void ShowedHandler(string adBehaviorId, AdType adType)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            DebugMessage($"{adBehaviorId} on showed: {adType.ToString()}");
            OnShowed?.Invoke(adBehaviorId, adType);
        });
    }

    private void FailedShowedHandler(string adBehaviorId, AdType adType)
    {
    }

    private void ClickedHandler(string adBehaviorId, AdType adType)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            DebugMessage($"{adBehaviorId} On click: {adType.ToString()}");
            OnClicked?.Invoke(adBehaviorId, adType);
        });
    }

    /// <summary>
    /// Carries the show tag rather than an ad type, so subscribers can tell which request earned
    /// the reward.
    /// </summary>
    private void RewardRecievedHandler(string adBehaviorId, string tag)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            DebugMessage($"{adBehaviorId} reward recieved: {tag}");
            OnRewardRecieved?.Invoke(adBehaviorId, tag);
        });
    }

    #endregion CALLBACKS

    public void DebugMessage(string message)
    {
        // Every controller log goes to the "DEBUG_ADS" channel of the debug service.
        _debugService.Log("DEBUG_ADS", message);
    }

    /// <summary>
    /// Each event starts with an empty delegate, so raising it works with no subscribers.
    /// </summary>
    public event Action<string> OnAdvertismentInit = delegate (string adBehaviorId) { };

    public event Action<string, AdType> OnLoaded = delegate (string adBehaviorId, AdType adType) { };

    public event Action<string, AdType> OnFailedLoad = delegate (string adBehaviorId, AdType adType) { };

    public event Action<string, AdType> OnClosed = delegate (string adBehaviorId, AdType adType) { };

    public event Action<string, AdType> OnFinished = delegate (string adBehaviorId, AdType adType) { };

    public event Action<string, AdType> OnShowed = delegate (string adBehaviorId, AdType adType) { };

    public event Action<string, AdType> OnClicked = delegate (string adBehaviorId, AdType adType) { };

    public event Action<string, string> OnRewardRecieved = delegate (string adBehaviorId, string tag) { };
}
