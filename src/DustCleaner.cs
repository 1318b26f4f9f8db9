/*
 * Animates a caught sparkle into a trash storage: a pipe drops onto it, a spy glass carries it
 * away, the storage slides in, and the sparkle joins _sparkles. From then on, Update keeps it
 * bouncing inside the storage. Grab starts two chained coroutines and a delayed HideStorage, whose
 * tween completion raises OnCompleteGrab. CatchedSparkleCount is the size of _sparkles, so it
 * grows only near the end of that chain. That is about 2.8 s after Grab, and the event follows
 * about 0.75 s later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class DustCleaner : MonoBehaviour
{
    [SerializeField] Transform _trashStorage;
    [SerializeField] Transform _storageShowPosition;
    [SerializeField] Vector2 _storageSize;
    [SerializeField] Transform _trashPipe;
    [SerializeField] Transform _pipeHidePosition;
    [SerializeField] private float _maxSpeed;
    [SerializeField] List<Transform> _sparkleEndPath = new(); 
    [SerializeField] Transform _spyGlass;

    private Vector3[] _path;
    private List<Sparkle> _sparkles = new();
    private Vector3 _startSpyGlassPosition;
    
    public event Action OnCompleteGrab;
    public int CatchedSparkleCount => _sparkles.Count;

    private void Start()
    {
        // Path points are read once as local positions. DOLocalPath later applies them relative to
        // _trashStorage, because the spy glass is reparented to it first.
        _path = GetPath();
        _trashPipe.transform.SetY(-10);
        _startSpyGlassPosition = _spyGlass.localPosition;
        _spyGlass.gameObject.SetActive(false);
    }

    public void Grab(Sparkle sparkle)
    {
        StartCoroutine(GrabSparkle(sparkle));       
    }

    IEnumerator GrabSparkle(Sparkle sparkle)
    {
        _trashPipe.SetX(sparkle.transform.position.x);
        // The pipe ends 2 units below the sparkle's y; the tween lasts 0.4 s to match the wait
        // that follows.
        _trashPipe.DOMoveY(sparkle.transform.position.y - 2, 0.4f);
        
        yield return new WaitForSeconds(.4f);
        
        // Once reparented, the sparkle follows the pipe and slides to the spy glass's local
        // position in pipe space.
        sparkle.transform.SetParent(_trashPipe);
        sparkle.transform.SetLocalZ(1);
        sparkle.transform.DOScaleX(0.5f, 0.2f);
        sparkle.transform.DOLocalMove(_spyGlass.localPosition, 0.5f).SetEase(Ease.InCirc); 
        
        yield return new WaitForSeconds(.5f);
        
        _spyGlass.gameObject.SetActive(true);
        sparkle.transform.SetParent(_spyGlass);
        // Zero scale hides the sparkle while it rides inside the spy glass; SendSparkleToStorage
        // restores it to one.
        sparkle.transform.localScale = Vector3.zero;
        _spyGlass.transform.DOLocalMoveY(-10, 0.7f).SetEase(Ease.OutQuint);

        yield return new WaitForSeconds(.7f);
        
        StartCoroutine(SendSparkleToStorage(sparkle));
    }

    public void DustStorageJustShow()
    {
        _trashStorage.DOMoveX(_storageShowPosition.position.x, 0.5f);
    }
    
    IEnumerator SendSparkleToStorage(Sparkle sparkle)
    {
        _trashPipe.DOMoveY(_pipeHidePosition.position.y, 0.4f);
        
        _trashStorage.DOMoveX(_storageShowPosition.position.x, 0.5f);
        yield return new WaitForSeconds(0.5f);
        
        _spyGlass.SetParent(_trashStorage);
        _spyGlass.DOLocalPath(_path, 0.7f);
        yield return new WaitForSeconds(0.7f);
        
        sparkle.transform.SetParent(_trashStorage);
        sparkle.transform.localScale = Vector3.one;
        sparkle.transform.DOLocalMoveX(sparkle.transform.localPosition.x + 1.5f, 0.2f).SetEase(Ease.Linear);
        
        // The spy glass goes back under the pipe at its start position, so the next grab begins
        // from the same place.
        _spyGlass.SetParent(_trashPipe);
        _spyGlass.gameObject.SetActive(false);
        _spyGlass.localPosition = _startSpyGlassPosition;
        sparkle.transform.SetLocalZ(1);
        
        // Each velocity component is drawn between -_maxSpeed/2 and _maxSpeed/2. With _maxSpeed
        // 0.2, a sparkle moves up to 0.1 units per frame on each axis.
        sparkle.Angle = new Vector2(UnityEngine.Random.Range(0, _maxSpeed) - _maxSpeed / 2, UnityEngine.Random.Range(0, _maxSpeed) - _maxSpeed / 2);
        _sparkles.Add(sparkle);

        Invoke(nameof(HideStorage), 0.25f);
    }

    private void HideStorage()
    {
        _trashStorage.transform.DOLocalMoveX(0, 0.5f).OnComplete(() => { OnCompleteGrab?.Invoke(); });
        
    } 

    private void Update()
    {
        foreach (var sparkle in _sparkles)
        {
            // A component flips sign while the sparkle is beyond ±_storageSize on that axis, which
            // bounces it off the box edges. The step is added every frame without Time.deltaTime.
            if (sparkle.transform.localPosition.x > _storageSize.x || sparkle.transform.localPosition.x < -_storageSize.x)
                sparkle.Angle.x = -sparkle.Angle.x;

            if (sparkle.transform.localPosition.y > _storageSize.y || sparkle.transform.localPosition.y < -_storageSize.y)
                sparkle.Angle.y = -sparkle.Angle.y;

            sparkle.transform.SetLocalX(sparkle.transform.localPosition.x + sparkle.Angle.x);
            sparkle.transform.SetLocalY(sparkle.transform.localPosition.y + sparkle.Angle.y);
        }
    }

    private Vector3[] GetPath()
    {
        return _sparkleEndPath.Select(a => a.localPosition).ToArray();
    }
}
