/*
 * Counts play time in unscaled seconds: Update adds each frame to the current session and to a
 * persisted total. On pause the current session length is saved as the last session. On resume
 * after more than 120 seconds away, OnSessionInterrupt fires with that length in minutes and the
 * current count restarts. Initialize also reports the saved last session if it is over one second.
 */
using System;
using UnityEngine;
using Zenject;

public class AppTimeCounterService : MonoBehaviour, IInitializable
{
    private readonly SerializedPrefsFloat _totalSessionTimer = new SerializedPrefsFloat("Common.TotalSessionTimer", 0);
    private readonly SerializedPrefsFloat _lastSessionTimer = new SerializedPrefsFloat("Common.LastSessionTimer", 0);

    private const float _timeToResetSession = 120;

    private DateTime _appSuspendTime;
    private float _currentSessionTimer;

    public float TotalSessionTimer => _totalSessionTimer.Value;
    public float TotalSessionTimerMin => TotalSessionTimer / 60f;

    public float LastSessionTimer => _lastSessionTimer.Value;
    public float LastSessionTimerMin => LastSessionTimer / 60f;

    public float CurrentSessionTimer => _currentSessionTimer;

    public event Action<float> OnSessionInterrupt;

    public void Initialize()
    {
        if (!(_lastSessionTimer.Value > 1f))
        {
            return;
        }
        OnSessionInterrupt?.Invoke(LastSessionTimerMin);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            _appSuspendTime = DateTime.UtcNow;
            _lastSessionTimer.Value = _currentSessionTimer;
            return;
        }

        // Abs removes the sign of the subtraction; for example, resuming 180 seconds after pausing
        // gives 180 > 120, so the session counts as interrupted.
        if (Mathf.Abs((float)(_appSuspendTime - DateTime.UtcNow).TotalSeconds) > _timeToResetSession)
        {
            OnSessionInterrupt?.Invoke(LastSessionTimerMin);
            ResetSessionTimeService();
        }
    }

    private void ResetSessionTimeService()
    {
        _currentSessionTimer = 0;
    }

    private void Update()
    {
        _currentSessionTimer += Time.unscaledDeltaTime;
        _totalSessionTimer.Value += Time.unscaledDeltaTime;
    }
}
