/*
 * Shows a hint after the player has been idle: Update runs a countdown that each new touch resets,
 * and at zero one random tutorial object is hinted. Drag objects animate their own hint; others
 * get the shared finger placed on them and hidden after TutorialShowTime. Init collects the
 * ITutorialObject components and must run, on Awake or from outside, before any hint can show.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class TutorialController : MonoBehaviour
{
    #region Injects

    [Inject] private readonly GameData _gameData;
    [Inject] private readonly PopupManager _popupManager;
    #endregion
    
    [SerializeField] private bool _playOnAwake;
    /// <summary>
    /// Entries without an ITutorialObject component are skipped by Init.
    /// </summary>
    public List<GameObject> _tutorialGameObjects;
    /// <summary>
    /// Set from outside to suppress new hints without touching the countdown.
    /// </summary>
    public bool IsFreezeWork;
    
    private List<ITutorialObject> _tutorObjects = new List<ITutorialObject>();
    private float _delayBeforeShowTutorial;
    private bool _tutorialActive;
    private TutorialFinger _tutorialFinger;
    /// <summary>
    /// Whether a touch was present last frame, so only the frame a touch begins resets the timer.
    /// </summary>
    private bool _lastTouch;

    private void Awake()
    {
        // The finger prefab from Resources is instantiated into the scene, so activation and
        // position apply to this scene's copy, not to the asset.
        _tutorialFinger = Instantiate(Resources.Load<TutorialFinger>("TutorialFinger"));
        _tutorialFinger.gameObject.SetActive(false);

        if (_playOnAwake)
            Init();
    }

    //Рефрешнуть время задержки
    public void RefreshTime()
    {
        _delayBeforeShowTutorial = _gameData.SettingsData.DelayBeforeShowTutorial;
    }

    public void Init()
    {
        // Clearing first lets Init be called again, for example from Init(newObjects), without
        // duplicating objects.
        _tutorObjects.Clear();
        _tutorialGameObjects.ForEach(delegate (GameObject tutorialGameObject)
        {
            var tutorialObject = tutorialGameObject.GetComponent<ITutorialObject>();
            if (tutorialObject != null)
            {
                _tutorObjects.Add(tutorialObject);
            }
        });

        RefreshTime();
        _tutorialActive = true;
    }

    public void Init(List<GameObject> newObjects)
    {
        _tutorialGameObjects = newObjects;
        Init();
    }

    public void DeInit()
    {
        _tutorialActive = false;
        _tutorObjects.Clear();
    }

    private void Update()
    {
        var touch = Input.touchCount > 0;

        //Если тыкнули то прячем подсказку анимацию и рефрешим время
        if (touch && !_lastTouch)
        {
            RefreshTime();
            HideTutorial();
        }
        _lastTouch = touch;
        
        // The countdown runs even before Init, and ShowTutorial returns while there are no
        // objects; while it stays at or below zero, ShowTutorial is retried every frame until a
        // hint shows and the delay is reset.
        _delayBeforeShowTutorial -= Time.deltaTime;
        if (_delayBeforeShowTutorial <= 0)
            ShowTutorial();
    }

    private void ShowTutorial()
    {
        // Hints are skipped while frozen, while any popup is open, or during a multi-touch; the
        // countdown is not reset, so the next frame tries again.
        if (_tutorObjects == null || _tutorObjects.Count == 0
                                  || IsFreezeWork
                                  || _popupManager.IsAnyPopupsOpened
                                  || Input.touchCount > 1)
            return;

        //выбирает рандомный объект с тутором
        var tutorialObject = _tutorObjects.GetRandomItem();

        if (tutorialObject == null)
        {
            "tutorialObject".LogEditor(Color.red);
            return;
        }

        //Если перетаскиваемый то показываем что тащим
        if (tutorialObject.Type == TutorObjectType.Drag)
        {
            // Drag objects animate themselves for TutorialShowTime and the finger is not used.
            RefreshTime();
            tutorialObject.ShowTutorial(_gameData.SettingsData.TutorialShowTime);
            return;
        }
        //Ставим указатель на объект и запускаем таймер скрытия
        _tutorialFinger.transform.position = tutorialObject.Position;
        _tutorialFinger.gameObject.SetActive(true);
        // Hiding is scheduled by name with Invoke, which HideTutorial cancels when the player
        // touches first.
        Invoke(nameof(HideTutorFinger), _gameData.SettingsData.TutorialShowTime);
        _delayBeforeShowTutorial = _gameData.SettingsData.DelayBeforeShowTutorial;
    }

    private void HideTutorial()
    {
        CancelInvoke(nameof(HideTutorFinger));
        HideTutorFinger();

        //Прячем туторы драг обьектов
        foreach (var tutorialObject in _tutorObjects)
        {
            if (tutorialObject.Type == TutorObjectType.Drag)
                tutorialObject.HideTutorial();
        }
    }

    private void HideTutorFinger()
    {
        if (_tutorialFinger.gameObject.active)
            _tutorialFinger.gameObject.SetActive(false);
    }

}
