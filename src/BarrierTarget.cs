/*
 * Drives a target that jumps between node positions and counts bullet hits for a
 * BarrierActionObstacle. Each hit shuts the collider, moves the progress bar and sends the target
 * to a different random node, where the collider turns back on. When the count reaches the
 * obstacle's HitCount, the target goes green, drops the barrier, moves to the third node and calls
 * OnQuestComplete. While it moves, Update stretches the _attach link so it keeps reaching the
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SVGImporter;
using UnityEngine;
using Zenject;

public class BarrierTarget : MonoBehaviour
{
    [Inject]
    private readonly SoundManager _soundManager;
    
    [SerializeField]
    private Vector2 _angleRange;
    [SerializeField]
    private BarrierActionObstacle _barrierObstacle;
    [SerializeField] 
    private Transform _progressBar;
    [SerializeField]
    private SVGRenderer _lamp;
    [SerializeField]
    private List<Transform> _nodes = new List<Transform>();
    [SerializeField] 
    private Transform _barrier;
    [SerializeField]
    private Transform _attach;
    [SerializeField]
    private Transform _sprite;
    
    public Collider Collider => _collider;

    private BoxCollider _collider;
    private int _hitCounter;
    private Transform _lastNode;
    private bool _isMoving;

    private void Update()
    {
        if(!_isMoving)
            return;
        
        // Points _attach at the target and sets its local z scale to the planar distance between
        // them, so it spans the gap.
        _attach.LookAt(transform.position);
        var distance = (float) Math.Sqrt(Math.Pow(transform.position.x - _attach.transform.position.x, 2) + Math.Pow(transform.position.y - _attach.transform.position.y, 2));
        _attach.localScale = new Vector3(_attach.localScale.x, _attach.localScale.y, distance);
    }

    private void Start()
    {
        _collider = GetComponent<BoxCollider>();
        _collider.enabled = false;
        
        // The first jump leaves the collider off; SelectTool enables it later.
        ChangeAngle(false);
    }

    private void ChangeAngle(bool enableColliderAfterMove)
    {
        // Excludes the node the target is at, so it never picks the same node twice in a row. On
        // the first call _lastNode is null, so every node is a candidate.
        _lastNode =  _nodes.Where(a => a != _lastNode).ToList().GetRandomItem();
        _isMoving = true;
        _sprite.localRotation =  Quaternion.EulerAngles(Vector3.zero);
        _sprite.DOLocalRotate(Vector3.forward * 180f, 1f,RotateMode.FastBeyond360).SetLoops(1,LoopType.Restart);
        // Once the half-second move ends, the collider is enabled only if the caller asked for it,
        // and stretching stops.
        transform.DOMove(_lastNode.position, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            _collider.enabled = enableColliderAfterMove;
            _isMoving = false;
        });
    }

    private void OnTriggerEnter(Collider bullet)
    {
        if (bullet.CompareTag("bullet"))
        {
            Destroy(bullet.gameObject);
            _soundManager.PlaySfx("s_actionObstacle_barrierHit");

            _hitCounter++;

            // Disabled at once so a single bullet counts one hit and none count while the target
            // is moving.
            _collider.enabled = false;
            if (_hitCounter >= _barrierObstacle.HitCount)
            {
                _lamp.color = Color.green;
                _barrier.DOLocalMoveY(-15f, 0.5f);
                _isMoving = true;
                transform.DOLocalRotate(new Vector3(0,0,_angleRange.y), 0.5f).SetEase(Ease.InOutBack);
                // Requires at least three nodes; OnQuestComplete fires only after this final move
                // ends.
                transform.DOMove(_nodes[2].position, 0.5f).SetEase(Ease.InOutBack).OnComplete(() =>
                {
                    _isMoving = false;
                    _barrierObstacle.OnQuestComplete();
                });
            }
            else
            {
                ChangeAngle(true);
            }
           
            // The bar moves to local x = hits × 2 / HitCount, ending at 2. With HitCount 4, one
            // hit puts it at 0.5.
            _progressBar.DOLocalMoveX(_hitCounter * 2f / _barrierObstacle.HitCount, 0.2f);
        }
    }
}
