// Stand-in for the AppMetrica Unity plugin (AppMetrica component and IYandexAppMetrica); the real
// plugin and its native library cannot run here. The component holds the plugin's private settings
// fields (the game sets them by reflection on the prefab before instantiating it); its Awake activates
// the library with them. Reported events are kept in AppMetrica.ReportedEvents for the host to read.
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

public interface IYandexAppMetrica
{
    void ReportEvent(string message);
    void ReportEvent(string message, Dictionary<string, object> parameters);
}

/// <summary>One ReportEvent call as the stand-in received it.</summary>
public class AppMetricaEvent
{
    public AppMetricaEvent(string name, Dictionary<string, object> parameters, bool activated)
    {
        Name = name;
        Parameters = parameters;
        Activated = activated;
    }

    public string Name { get; }
    /// <summary>The dictionary the game passed, or null for a plain event.</summary>
    public Dictionary<string, object> Parameters { get; }
    /// <summary>Whether the library had been activated when the event was reported.</summary>
    public bool Activated { get; }
}

/// <summary>The settings the library was activated with.</summary>
public class AppMetricaActivation
{
    public string ApiKey;
    public bool ExceptionsReporting;
    public uint SessionTimeoutSec;
    public bool LocationTracking;
    public bool Logs;
    public bool HandleFirstActivationAsUpdate;
    public bool StatisticsSending;
}

public class AppMetrica : MonoBehaviour
{
    private static readonly List<AppMetricaEvent> _reportedEvents = new List<AppMetricaEvent>();
    private static IYandexAppMetrica _instance;

    [SerializeField]
    private string ApiKey;
    [SerializeField]
    private bool ExceptionsReporting = true;
    [SerializeField]
    private uint SessionTimeoutSec = 10;
    [SerializeField]
    private bool LocationTracking = true;
    [SerializeField]
    private bool Logs = true;
    [SerializeField]
    private bool HandleFirstActivationAsUpdate = false;
    [SerializeField]
    private bool StatisticsSending = true;

    static AppMetrica()
    {
        SdkFrames.OnReset(() =>
        {
            _reportedEvents.Clear();
            Activation = null;
        });
    }

    public static IYandexAppMetrica Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Library();
            }
            return _instance;
        }
    }

    /// <summary>Host view: every ReportEvent call, in order.</summary>
    public static List<AppMetricaEvent> ReportedEvents => _reportedEvents;

    /// <summary>Host view: the settings of the first activated component, or null.</summary>
    public static AppMetricaActivation Activation { get; private set; }

    private void Awake()
    {
        // Only a component that carries an API key activates the library, and only the first one.
        if (Activation != null || string.IsNullOrEmpty(ApiKey)) return;

        Activation = new AppMetricaActivation
        {
            ApiKey = ApiKey,
            ExceptionsReporting = ExceptionsReporting,
            SessionTimeoutSec = SessionTimeoutSec,
            LocationTracking = LocationTracking,
            Logs = Logs,
            HandleFirstActivationAsUpdate = HandleFirstActivationAsUpdate,
            StatisticsSending = StatisticsSending
        };
        DontDestroyOnLoad(gameObject);
    }

    private sealed class Library : IYandexAppMetrica
    {
        public void ReportEvent(string message)
        {
            _reportedEvents.Add(new AppMetricaEvent(message, null, Activation != null));
        }

        public void ReportEvent(string message, Dictionary<string, object> parameters)
        {
            _reportedEvents.Add(new AppMetricaEvent(message, parameters, Activation != null));
        }
    }
}
