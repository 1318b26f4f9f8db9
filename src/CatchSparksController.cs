/*
 * Runs a catch-the-sparks minigame. A repeating Invoke loop spawns Sparkle objects, and a pressed
 * sparkle calls CatchSpark. DustCleaner then animates the catch and raises OnCompleteGrab when the
 * grab finishes. The caught count lives in DustCleaner, so the progress bar and the win check read
 * it only after a grab completes. CurrentSparkleCount is shared with each Sparkle: it rises on
 * spawn and falls on catch or on expiry.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CatchSparksController : MiniGameController
{
    [Header("Game params")]
    [SerializeField] int _catshesToWin;
    [SerializeField] int _sparksMaxCountInScreen;
    [SerializeField] Vector2 _lifeTimeRange;
    [SerializeField] float _delayBeforeSpawn;

    [Header("Object links")]
    [SerializeField] Sparkle _sparkPrefab;
    [SerializeField] DustCleaner _dustCleaner;
    [SerializeField] GameObject _uilocker;
    [SerializeField] List<Transform> _sparkleAreas;
    [SerializeField] Transform _progressBarMask;
    [SerializeField] TextMeshPro _progressBarLabel;
    [SerializeField] Transform _progressBarBubble;
    [SerializeField] float _progressBarMaxXpos;

    public int CurrentSparkleCount { get; set; }
    public Vector2 LifeTimeRange => _lifeTimeRange;

    private void Start()
    {
        RefreshProgressBar(false);
        _dustCleaner.OnCompleteGrab += CompleteGrabHandler;
        _uilocker.SetActive(false);
        // The first spawn waits 1 s, and the loop then reschedules itself.
        Invoke(nameof(SpawnSparkleLoop), 1);
    }

    private void CompleteGrabHandler()
    {
        RefreshProgressBar(true);

        if (_dustCleaner.CatchedSparkleCount >= _catshesToWin)
        {
            _dustCleaner.DustStorageJustShow();
            // Stops the spawn loop, which otherwise reschedules itself after every tick whether or
            // not it spawned.
            CancelInvoke(nameof(SpawnSparkleLoop));
            EndGame(3);
        }
        else
        {
            _uilocker.SetActive(false);
        }
     
    }

    private void SpawnSparkleLoop()
    {
        // Sparks already on screen count toward the target. With _catshesToWin 10, 7 caught and 3
        // showing, 7 + 3 < 10 fails and nothing spawns.
        if (_dustCleaner.CatchedSparkleCount + CurrentSparkleCount < _catshesToWin && CurrentSparkleCount <= _sparksMaxCountInScreen)
            SpawnSparkle();

        Invoke(nameof(SpawnSparkleLoop), _delayBeforeSpawn);
    }

    private void SpawnSparkle()
    {
        // The sparkle is parented under a transform picked from _sparkleAreas by GetRandomItem, so
        // the offset below is local to that area.
        var sparkle = Instantiate(_sparkPrefab, _sparkleAreas.GetRandomItem());

        // Init runs right after Instantiate, before the sparkle's Start, which reads this
        // controller's LifeTimeRange.
        sparkle.Init(this);

        // The local offset inside the area is x from -8 to 8 and y from -2.5 to 3.5.
        sparkle.transform.localPosition = new Vector3(Random.RandomRange(0f, 16f) - 8, Random.RandomRange(0f, 6f) - 2.5f, 0);
        CurrentSparkleCount++;
    }

    public void CatchSpark(Sparkle catchedSparkle)
    {
        // The UI locker stays on through the grab animation and is turned off in
        // CompleteGrabHandler unless the game was won.
        _uilocker.SetActive(true);
        CurrentSparkleCount--;
        _dustCleaner.Grab(catchedSparkle);
    }

    private void RefreshProgressBar(bool isPulse)
    {
        if (isPulse)
            _progressBarBubble.DOScale(Vector3.one * 1.5f, 0.2f).SetLoops(2, LoopType.Yoyo);

        // The mask slides in proportion to progress: 3 of 10 caught with _progressBarMaxXpos 6
        // moves it to 1.8.
        _progressBarMask.DOLocalMoveX(_dustCleaner.CatchedSparkleCount * _progressBarMaxXpos / _catshesToWin, 0.5f);

        _progressBarLabel.text = _dustCleaner.CatchedSparkleCount + " / " + _catshesToWin;
    }

    private void OnDisable()
    {
        _dustCleaner.OnCompleteGrab -= CompleteGrabHandler;
    }
}
