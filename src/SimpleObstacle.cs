/*
 * Base obstacle that, once Execute runs, moves each frame in a fixed direction for LifeTime
 * seconds. Kill destroys it when an object tagged Player enters its trigger. Subclasses override
 * Kill, Execute and Init.
 */
using UnityEngine;
using Zenject;

public class SimpleObstacle : IObstacle
{
    [SerializeField] private float _movingAngle;
    [SerializeField] private float _speed;
    [SerializeField] protected float LifeTime;
    [SerializeField] protected ObstacleId ObstacleId;
    
    protected BoxCollider Collider;
    private Vector3 _endPoint;
    private bool _isMoving;

    public ObstacleId GetObstacleId
    {
        get { return ObstacleId; }
    }

    void Awake()
    {
        Collider = GetComponent<BoxCollider>();
    }

    protected virtual void Kill()
    {
        Collider.enabled = false;
        
        Destroy(gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        Kill();
    }

    public override void Execute()
    {
        _isMoving = true;
    }

    private void Update()
    {
        if(!_isMoving)
            return;

        // 0.017 turns degrees into radians. The step is per frame and is not scaled by time; e.g.
        // angle 180 and speed 10 move about 0.1 units left each frame.
        _endPoint = new Vector3(Mathf.Cos(_movingAngle * 0.017f) * _speed * .01f, Mathf.Sin(_movingAngle * 0.017f) * _speed * .01f, 0);

        transform.position += _endPoint;
        
        LifeTime -= Time.deltaTime;

        // When LifeTime runs out the obstacle stops where it is; it is not destroyed here.
        if (LifeTime < 0)
            _isMoving = false;
    }

    public virtual void Init(HeliFlying heliFlying)
    {
        
    }
}
