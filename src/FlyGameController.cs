/*
 * Runs the city flight scene for both the outbound and return trips, choosing which from the
 * MiniGame action's state. Outbound, it lays out a start pad, two action obstacles, a simple
 * obstacle and a house landing on the node slots, and may mark the helicopter as polluted through
 * the CycleController's shared CurrentHeli. On the return trip it blocks input, hides the GUI and
 * attaches branches if that flag was set. Update recycles the city chunks around the camera to
 * make an endless city.
 */
using System.Collections.Generic;
using System.Linq;
using Games;
using UnityEngine;
using Zenject;

public class FlyGameController : BaseGameController
{
    #region Injects

    [Inject] private readonly DiContainer _diContainer;
    [Inject] private readonly CycleController _cycleController;

    #endregion

    #region References

    /// <summary>
    /// Indexed by slot number: 0 is the start pad and 2 to 6 hold the outbound obstacles; a node's
    /// first child is activated once something is spawned there.
    /// </summary>
    [SerializeField] private List<Transform> _nodeObstacles;
    [SerializeField] private List<ActionObstacle> _flylandingObstacles;
    [SerializeField] private List<ActionObstacle> _flyActionObstacles;
    [SerializeField] private List<SimpleObstacle> _gameplayObstacles;
    [SerializeField] private List<GameObject> _cityChunksPrefabs;
    [SerializeField] private FlyInputController _flyInputController;
    [SerializeField] private Camera _mainCamera;
    [SerializeField] private HeliFlying _heliFlying;
    [SerializeField] private List<SimpleObstacle> _simpleObstacles;
    [SerializeField] private List<TriggerObstacleSpawner> _obstacleSpawners;
    [SerializeField] private Transform _branch;
    [SerializeField] private GameObject _gui;

    #endregion
    /// <summary>
    /// Distance between chunk centres along x, used by Update's wrapping math.
    /// </summary>
    private float _chunkWidth = 25;
    private List<Transform> _cityChunks = new List<Transform>();
    //<=========Obstacles====>
    private int _currentChunkIndex = 0; //индекс текущего чанка

    private Dictionary<ObstacleId, ActionObstacle> _actionObstacles =
        new Dictionary<ObstacleId, ActionObstacle>(); //Словарь объявлен

    private Dictionary<ObstacleId, ActionObstacle> _landingObstacles =
        new Dictionary<ObstacleId, ActionObstacle>();

    public List<SimpleObstacle> SimpleObstacles => _simpleObstacles;


    protected override void Awake()
    {
        // The scene serves both trips: once the mini game is Finished this run is the flight home.
        GameActionId = CycleController.GameCycle[global::GameActionId.MiniGame].State == ActionState.Finished
            ? global::GameActionId.FlyToHome
            : global::GameActionId.FlyToAppliance;

        base.Awake();


        InitObstacles();
        GenerateObstacles();
        foreach (var cityChunksPrefab in _cityChunksPrefabs)
        {
            _cityChunks.Add(Instantiate(cityChunksPrefab.transform, transform));
        }
    }


    //инициализация препятствий
    private void InitObstacles()
    {
        foreach (var actionObstacle in _flyActionObstacles)
        {
            // Dictionary.Add throws if two obstacles share an ObstacleId, so each list must hold
            // unique ids.
            _actionObstacles.Add(actionObstacle.GetObstacleId, actionObstacle);
        } //Добавляет в список препятствий,и получает id из класса действий с препятствием ActionObstacle

        foreach (var actionObstacle in _flylandingObstacles)
        {
            _landingObstacles.Add(actionObstacle.GetObstacleId, actionObstacle);
        }
    }


    //генерация препятствий
    private void GenerateObstacles()
    {
        if (GameActionId == global::GameActionId.FlyToAppliance)
        {
            // The flag is cleared at the start of every outbound flight, so branches from an
            // earlier cycle do not carry over.
            _cycleController.CurrentHeli.PollutedByBranches = false; //Загрязнен ветками нет

            //Разместить взлётку
            SpawnObstacle(_landingObstacles[ObstacleId.LandingBase], 0);
            // The two calls pick different obstacles, since each pick excludes the id the previous
            // pick stored.
            SpawnObstacle(GetRandomActionObstacle(), 2);
            SpawnObstacle(GetRandomActionObstacle(), 3);

            //спавн случайного простого препятствия
            var randomSimpleObstacle = GetRandomSimpleObstacle();
            SpawnSimpleObstacle(randomSimpleObstacle, 4);

            //Если есть шторм спавн дополнительных деревьев и загрязнение 50% вероятность
            if (randomSimpleObstacle.GetObstacleId == ObstacleId.SimpleStorm && Random.Range(0, 2) == 0)
            {
                // Random.Range with ints excludes the upper bound, giving 0 or 1, so a storm
                // pollutes the helicopter half the time and adds the first SimpleTree in slot 5.
                _cycleController.CurrentHeli.PollutedByBranches = true;

                SpawnSimpleObstacle(_gameplayObstacles.Where(s => s.GetObstacleId == ObstacleId.SimpleTree).ToList()[0],
                    5);
            }

            //Разместить финалку
            SpawnObstacle(_landingObstacles[ObstacleId.LandingHouse], 6);

            //При создании карты спавнятся триггерные обьекты тревоги
            _obstacleSpawners.ForEach(spawner => spawner.Execute());
        }
        else
        {
            // The return flight runs with the GUI hidden, input set to blocked and no dirt shown,
            // and branches are attached only if the outbound storm set the flag.
            _gui.SetActive(false);
            _flyInputController.SetBlockState(true);
            _heliFlying.PlayerHeli.HeliDirt.ShowDirt(0);
            if (_cycleController.CurrentHeli.PollutedByBranches)
            {
                foreach (var branchPoint in _heliFlying.PlayerHeli.BranchPoints)
                {
                    var branch = Instantiate(_branch, branchPoint);
                    branch.localPosition = Vector3.zero;
                    branch.localEulerAngles = Vector3.zero;
                }
            }

            //Разместить взлётку
            SpawnObstacle(_landingObstacles[ObstacleId.LandBackPath], 0);
            return;
        }
    }

    //рандомный случайный простой препятствия
    private SimpleObstacle GetRandomSimpleObstacle()
    {
        // Excludes the id stored by the previous pick, even from an earlier session, and all
        // trees, which this class spawns only through the storm rule.
        var randomObstacle = _gameplayObstacles.Where(o =>
            (int) o.GetObstacleId != PlayerPrefs.GetInt("LastSimpleObstacle") &&
            o.GetObstacleId != ObstacleId.SimpleTree).ToList().GetRandomItem();
        randomObstacle.ToString().LogEditor(Color.blue);
        PlayerPrefs.SetInt("LastSimpleObstacle", (int) randomObstacle.GetObstacleId);

        return randomObstacle;
    }

    //получаем рандомный преспятствия с препятствием
    private ActionObstacle GetRandomActionObstacle()
    {
        // Same no-repeat rule as simple obstacles, keyed on LastActionObstacle.
        var randomObstacle = _flyActionObstacles.Where(o =>
            (int) o.GetObstacleId != PlayerPrefs.GetInt("LastActionObstacle")).ToList().GetRandomItem();
        PlayerPrefs.SetInt("LastActionObstacle", (int) randomObstacle.GetObstacleId);

        return randomObstacle;
    }

    //спавн препятствия с действием
    private void SpawnObstacle(ActionObstacle obstacle, int pos)
    {
        
        // Every slot except 0 gets true as the last Init argument, so only the start pad is set up
        // differently.
        _diContainer.InstantiatePrefabForComponent<ActionObstacle>(obstacle, _nodeObstacles[pos])
            .Init(_cycleController,
                _flyInputController,
                _heliFlying,
                _mainCamera,
                pos != 0);
        obstacle.gameObject.SetActive(false);
        // Instantiate appends the instance as the node's last child, so GetChild(0) is the node's
        // first existing child unless the node was empty.
        _nodeObstacles[pos].GetChild(0).gameObject.SetActive(true);
    }

    //спавн простого препятствия
    private void SpawnSimpleObstacle(SimpleObstacle obstacle, int pos)
    {
        _diContainer.InstantiatePrefabForComponent<SimpleObstacle>(obstacle, _nodeObstacles[pos]).Init(_heliFlying);
        _nodeObstacles[pos].GetChild(0).gameObject.SetActive(true);
    }

    void Update()
    {
        // Starting one chunk width left of 0, the loop finds the first multiple of the width at or
        // past the camera's x; with width 25 and camera x 60 it stops at 75.
        float nearestChunk = -_chunkWidth; //Ближайший чанк = левый чанк

        //Высчитывание координаты ближайшего чанка к камере
        while (nearestChunk < _mainCamera.transform.position.x)
        {
            nearestChunk += _chunkWidth; //Клоны миров
        }

        // That multiple divided by the width gives the chunk number, wrapped into the list below;
        // 75 / 25 = 3, which with three chunks wraps to 0, centred at 62.5 so it covers 50 to 75.
        int currentChunkIndex =
            (int) (nearestChunk / _chunkWidth); // чанк   100 / 25     128 / 25 = 5     

        while (currentChunkIndex >= _cityChunks.Count)
        {
            currentChunkIndex -= _cityChunks.Count;
        }

        //двигаем ближайший чанк к камере
        if (_cityChunks[currentChunkIndex].position.x != nearestChunk - _chunkWidth / 2f)
            _cityChunks[currentChunkIndex].SetX(nearestChunk - _chunkWidth / 2f);

        // Neighbours wrap around the list, so with three chunks index 2 is followed by 0 and index
        // 0 is preceded by 2; in the example they sit at 87.5 and 37.5.
        int chunkAfterCameraIndex = currentChunkIndex + 1 > _cityChunks.Count - 1
            ? currentChunkIndex + 1 - _cityChunks.Count
            : currentChunkIndex + 1;

        int chunkBeforeCameraIndex = currentChunkIndex - 1 < 0
            ? currentChunkIndex - 1 + _cityChunks.Count
            : currentChunkIndex - 1;

        //двигаем чанк сзади камеры на перед камеры
        _cityChunks[chunkAfterCameraIndex].SetX(nearestChunk + _chunkWidth / 2f);

        //двигаем чанк спереди камеры на левый чанк
        _cityChunks[chunkBeforeCameraIndex].SetX(nearestChunk - _chunkWidth - _chunkWidth / 2f);

        //активируем чанки для камеры
        for (var i = 0; i < _cityChunks.Count; i++)
        {
            // Only these three chunks stay active, and SetActive is called only when a chunk's
            // state actually changes.
            if (i == currentChunkIndex || i == chunkAfterCameraIndex || i == chunkBeforeCameraIndex)
            {
                if (!_cityChunks[i].gameObject.active)
                    _cityChunks[i].gameObject.SetActive(true);
            }
            else
            {
                if (_cityChunks[i].gameObject.active)
                    _cityChunks[i].gameObject.SetActive(false);
            }
        }
    }
}
