/*
 * Fills its BoxCollider2D zone with _obstacleCount random obstacle prefabs taken from the fly
 * controller, created through Zenject so they are injected, and spaced evenly along x. Paper
 * planes go to the top edge and balloons a quarter of the height below centre. It runs on Awake
 * when flagged, otherwise when Execute is called.
 */
using UnityEngine;
using Zenject;

public class TriggerObstacleSpawner : MonoBehaviour
{
    [Inject] private readonly DiContainer _diContainer;


    [SerializeField]
    private int _obstacleCount;

    [SerializeField]
    private FlyGameController _flyController;

    [SerializeField]
    private bool _executeOnAwake;

    private BoxCollider2D _spawnZone;


    private void Awake()
    {
        if (_executeOnAwake)
        {
            Execute();
        }
    }

    public void Execute()
    {
        _spawnZone = GetComponent<BoxCollider2D>();

        // Example: width 10 and count 5 give spacing 2; counting down, the x values are 5, 3, 1,
        // -1 and -3. With a count of 0 the loop never runs.
        float spacing = _spawnZone.size.x / _obstacleCount;
        // Caps a single Execute at 2000 obstacles.
        int maxObstacle = 2000;

        while (_obstacleCount > 0)
        {
            SimpleObstacle newObstacle = _diContainer.InstantiatePrefabForComponent<SimpleObstacle>(_flyController.SimpleObstacles.GetRandomItem(), transform);

            newObstacle.transform.SetLocalX(-_spawnZone.size.x / 2 + _obstacleCount * spacing);

            if (newObstacle is PaperPlaneObstacle)
            {
                newObstacle.transform.SetLocalY(_spawnZone.size.y / 2);
            }

            if (newObstacle is BalonObstacle)
            {
                newObstacle.transform.SetLocalY(-_spawnZone.size.y / 4);
            }

            // Counting down uses up the serialized count, so a second Execute spawns nothing.
            _obstacleCount--;

            maxObstacle--;
            if (maxObstacle <= 0)
            {
                break;
            }
        }
    }
}
