/*
 * Turns game, purchase and ad-reward activity into one-off or milestone analytics events sent
 * through the injected analytics service. Initialize hooks the optional purchase and ad
 * controllers, reports the first launch and checks the lifetime thresholds, and Dispose unhooks
 * the same handlers. Persistent prefs flags make the lifetime and sixth-cycle events fire at most
 * once across launches. Tick sends a recurring event every ten seconds of play.
 */
using InAppPurchasing;
using UnityEngine;
using Zenject;

namespace Analytics
{
    public class AnalyticsBaseEventsSender : IInitializable, System.IDisposable, ITickable
    {
        private const float IN_GAME_TIME_TO_SEND_ONLINE_EVENT = 10f;

        /// <summary>
        /// Optional injections stay null when nothing is bound, so each use below is guarded by a
        /// null check.
        /// </summary>
        [InjectOptional] protected readonly InAppController _inAppController;
        [Inject] protected readonly IAnalyticsService _analyticsService;
        [Inject] protected readonly AppTimeCounterService _timeCounterService;
        [InjectOptional] protected readonly AdvertismentController _advertismentController;

        /// <summary>
        /// Starts true on a fresh install; Initialize clears it before reporting, so the
        /// first-launch event is sent once per stored prefs.
        /// </summary>
        protected readonly SerializedPrefsBool _firstLaunch = new SerializedPrefsBool("Common.FirstLauchEvent", true);

        /// <summary>
        /// Kept in prefs so the 5 and 10 reward milestones count across sessions.
        /// </summary>
        protected readonly SerializedPrefsInt _advertismentRewardRecievedCounter = new SerializedPrefsInt(
            "Common.Advertisment.RewardRecievedCounter", 0);

        protected readonly SerializedPrefsBool _gameCycle6StartedEventSended = new SerializedPrefsBool("Common.game_cycle_6_started", false);
        protected readonly SerializedPrefsBool _liveTime15EventSended = new SerializedPrefsBool("Common.live_time_15+", false);
        protected readonly SerializedPrefsBool _liveTime30EventSended = new SerializedPrefsBool("Common.live_time_30+", false);

        /// <summary>
        /// Seconds of play since the last periodic event; not persisted, so it restarts at zero on
        /// every launch.
        /// </summary>
        private float _inGameTime;

        public virtual void Initialize()
        {
            if (_inAppController != null)
                _inAppController.OnPurchaseSuccesses += ReportInapp;
            if (_advertismentController != null)
                _advertismentController.OnRewardRecieved += OnRewardRecieved;
            if (_firstLaunch.Value)
            {
                _firstLaunch.Value = false;
                ReportFirstLaunch();
            }
            if (_timeCounterService.TotalSessionTimer > 1f)
            {
                ReportTotalTimer(_timeCounterService.TotalSessionTimerMin);
            }
        }

        public virtual void Dispose()
        {
            if (_inAppController != null)
                _inAppController.OnPurchaseSuccesses -= ReportInapp;
            if (_advertismentController != null)
                _advertismentController.OnRewardRecieved -= OnRewardRecieved;
        }

        protected void ReportFirstLaunch()
        {
            _analyticsService.LogEvent("first_launch");
        }
        /// <summary>
        /// Receives minutes. Each threshold has its own flag, so 35 sends both events in one call,
        /// 20 sends only the 15-minute one, and neither repeats once sent.
        /// </summary>
        protected void ReportTotalTimer(float totalTime)
        {
            if (totalTime > 15f && !_liveTime15EventSended.Value)
            {
                _liveTime15EventSended.Value = true;
                _analyticsService.LogEvent("lifetime_15min");
            }
            if (totalTime > 30f && !_liveTime30EventSended.Value)
            {
                _liveTime30EventSended.Value = true;
                _analyticsService.LogEvent("lifetime_30min");
            }
        }

        protected virtual void ReportInapp(InAppProduct product)
        {
            _analyticsService.LogEvent("successful_purchase");
        }

        protected void OnRewardRecieved(string adBehaviorId, string tag)
        {
            _advertismentRewardRecievedCounter.Value++;
            // Equality checks fire each milestone only on the increment that reaches it: the fifth
            // reward logs once, the sixth logs nothing.
            if (_advertismentRewardRecievedCounter.Value == 5)
                _analyticsService.LogEvent("view_5_rewards");
            if (_advertismentRewardRecievedCounter.Value == 10)
                _analyticsService.LogEvent("view_10_rewards");
        }
        
        public void ReportGameCycleStarted(int cycleNumber)
        {
            if (cycleNumber == 6 && !_gameCycle6StartedEventSended.Value)
            {
                _gameCycle6StartedEventSended.Value = true;
                _analyticsService.LogEvent("start_6lvl");
            }
        }
        public void ReportGameCycleEnded(int cycleNumber)
        {
           // Unlike the start event, no flag is kept, so this is logged every time cycle 3 ends.
           if (cycleNumber == 3)
               _analyticsService.LogEvent("finish_3lvl");
        }

        public void Tick()
        {
            _inGameTime += Time.deltaTime;
            if (_inGameTime > IN_GAME_TIME_TO_SEND_ONLINE_EVENT)
            {
                // Subtracting the interval keeps the overshoot, e.g. 10.02 s leaves 0.02 s, so
                // timing does not drift; at most one event is sent per frame.
                _inGameTime -= IN_GAME_TIME_TO_SEND_ONLINE_EVENT;
                _analyticsService.LogEvent("10_SST");
            }
        }
    }
}
