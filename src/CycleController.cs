/*
 * Holds the game's cycle of actions keyed by GameActionId and steps the player through them. Awake
 * builds the cycle and rolls both mini games; PlayNextAction starts the first action that is not
 * Finished, and once all are Finished it reports the cycle's end, bumps the CompletedCycleCount
 * preference and loads the main menu. GenerateNewCycle and ResetCurrentCycle only change action
 * states.
 */
using System.Collections.Generic;
using Analytics;
using UnityEngine;
using Zenject;

public class CycleController : MonoBehaviour
{
    #region Injects
    [Inject] private readonly LevelChanger _levelChanger;
    [Inject] private readonly DiContainer _diContainer;
    [Inject] private readonly CheatPanel _cheatPanel;
    [Inject] private readonly AnalyticsBaseEventsSender _analyticsEventsSender;
    #endregion

    public Dictionary<GameActionId, BaseGameAction> GameCycle => _gameCycle;
    /// <summary>
    /// Shared state carried between scenes during a cycle, for example whether the helicopter was
    /// dirtied by branches on the outbound flight.
    /// </summary>
    public Heli CurrentHeli = new Heli();

    //Циклы для статистики
    [SerializeField] private List<BaseGameAction> _cycle = new List<BaseGameAction>();
    private Dictionary<GameActionId, BaseGameAction> _gameCycle = new Dictionary<GameActionId, BaseGameAction>();

    public FixiFriendId CurrentFixiFriend;
    /// <summary>
    /// Read from PlayerPrefs on each access, so it returns 0 until the first cycle has been
    /// completed.
    /// </summary>
    public int CompletedCycleCount => PlayerPrefs.GetInt("CompletedCycleCount");

    private LevelId _currentLevelId;

    private void Awake()
    {
        CreateCyclePattern();
    }

    //полный ли цикл
    public bool CycleComplete
    {
        get
        {
            foreach (var gameCycle in _gameCycle)
            {
                if (gameCycle.Value.State != ActionState.Finished)
                    return false;
            }

            return true;
        }
    }

    //пустой ли цикл
    public bool CycleEmpty
    {
        get
        {
            // CycleComplete and CycleEmpty can both be false in the middle of a cycle, which is
            // the case GenerateNewCycle refuses.
            foreach (var gameCycle in _gameCycle)
            {
                if (gameCycle.Value.State != ActionState.Init)
                    return false;
            }

            return true;
        }
    }

    private void CreateCyclePattern()
    {
        foreach (GameActionId gameActionId in System.Enum.GetValues(typeof(GameActionId)))
        {
            // Every enum value gets a key first, then the known actions below replace those nulls.
            _gameCycle.Add(gameActionId, null);
        }

        _gameCycle[GameActionId.ConstructHeli] = new BaseGameAction(LevelId.Garage, _levelChanger);
        _gameCycle[GameActionId.FlyToAppliance] = new BaseGameAction(LevelId.CityFly, _levelChanger);
        // MiniGame and CleaningHeli are both ActMiniGame instances, which the casts below depend
        // on.
        _gameCycle[GameActionId.MiniGame] = new ActMiniGame(_levelChanger);
        _gameCycle[GameActionId.FlyToHome] = new BaseGameAction(LevelId.CityFly, _levelChanger);
        _gameCycle[GameActionId.CleaningHeli] = new ActMiniGame(_levelChanger);

        foreach (var gameCycle in _gameCycle)
        {
            _cycle.Add(gameCycle.Value);
        }

        ((ActMiniGame) _gameCycle[GameActionId.MiniGame]).GenerateMiniGame();
        ((ActMiniGame) _gameCycle[GameActionId.CleaningHeli]).GenerateFinalMiniGame();
    }

    //Генерировать новый цикл
    public void GenerateNewCycle()
    {
        // A half-played cycle is left untouched: regeneration happens only when every action is
        // Finished or every action is still Init.
        if (!(CycleComplete || CycleEmpty))
            return;

        foreach (var gameCycle in _gameCycle)
        {
            gameCycle.Value.State = ActionState.Init;
        }

        ((ActMiniGame) _gameCycle[GameActionId.MiniGame]).GenerateMiniGame();
        ((ActMiniGame) _gameCycle[GameActionId.CleaningHeli]).GenerateFinalMiniGame();
        
    }

    //перезапускаем текущий цикл
    public void ResetCurrentCycle()
    {
        "Reset Cycle".LogEditor(Color.cyan);

        foreach (var gameCycle in _gameCycle)
        {
            gameCycle.Key.ToString().LogEditor(Color.yellow);
            gameCycle.Value.ToString().LogEditor(Color.white);
            gameCycle.Value.State.ToString().LogEditor(Color.magenta);

            //Сброс для Активного апи, где нужен перезапуск(к примеру с мини игры иначе она будет пройдена)
            if (gameCycle.Value.State == ActionState.Started)
                gameCycle.Value.State = ActionState.Init;
        }
    }

    //Запустить следующее действие
    public void PlayNextAction()
    {
        // If no action has left Init yet, this call is the start of a fresh cycle and the start is
        // reported once.
        var isStartGameCycle = false;
        foreach (var action in _gameCycle)
        {
            if (action.Value.State != ActionState.Init)
            {
                isStartGameCycle = true;
                break;
            }
        }

        if (isStartGameCycle == false)
        {
            // The reported number is one past the completed count, e.g. with 2 cycles done the new
            // cycle is reported as 3.
            _analyticsEventsSender.ReportGameCycleStarted(PlayerPrefs.GetInt("CompletedCycleCount") + 1);
            $"_analyticsEventsSender.ReportGameCycleStarted{PlayerPrefs.GetInt("CompletedCycleCount") + 1}".LogEditor(new Color(0.3f,0.7f,0.0f));
        }
            

        foreach (var gameCycle in _gameCycle)
        {
            // Actions run in dictionary enumeration order; the first non-Finished one is started
            // and the method returns, so only one action starts per call.
            if (gameCycle.Value.State == ActionState.Finished)
                continue;
            gameCycle.Value.StartAction();
            return;
        }
        // Reached only when every action is Finished; the end report uses the same count plus one
        // as the start report, before the counter itself is incremented.
        _analyticsEventsSender.ReportGameCycleEnded(PlayerPrefs.GetInt("CompletedCycleCount") + 1);
        $"_analyticsEventsSender.ReportGameCycleEnded{PlayerPrefs.GetInt("CompletedCycleCount") + 1}".LogEditor(new Color(0.85f,0.5f,0.0f));

        PlayerPrefs.SetInt("CompletedCycleCount", PlayerPrefs.GetInt("CompletedCycleCount") + 1);
        _levelChanger.StartLoadLevel(LevelId.MainMenu, true);
    }

    private void OnGUI()
    {
    }

    private void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable so the handler is not left on
        // LevelChanger while this object is disabled.
        _levelChanger.OnEndLoad += OnLoadLevel;
    }

    private void OnLoadLevel(LevelId levelId)
    {
        _currentLevelId = levelId;
    }

    private void OnDisable()
    {
        _levelChanger.OnEndLoad -= OnLoadLevel;
    }
}
