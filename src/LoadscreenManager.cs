/*
 * Load screen whose visibility follows the IsLoadScreenShowed setter, which activates or
 * deactivates the screen object. Show activates it at once and runs the callback after
 * LoadScreenShowTime. Hide waits LoadScreenHideTime, deactivates it, then runs the callback. Both
 * return their delay, 0.1 by default.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoadscreenManager : MonoBehaviour
{
    [SerializeField] protected bool _loadScreenDefaultState;
    [SerializeField] protected GameObject _screen;
    
    [SerializeField] protected float LoadScreenShowTime = 0.1f;
    [SerializeField] protected float LoadScreenHideTime = 0.1f;

    protected bool _isLoadScreenShowed;
    
    public virtual bool IsLoadScreenShowed
    {
        get => _isLoadScreenShowed;
        protected set
        {
            _isLoadScreenShowed = value;
            _screen.SetActive(_isLoadScreenShowed);
        }
    }

    protected virtual void Start()
    {
        // Goes through the setter so the screen object matches the inspector default from the
        // start.
        IsLoadScreenShowed = _loadScreenDefaultState;
    }

    public float Show(LevelId levelForLoad, Action callback)
    {
        IsLoadScreenShowed = true;
        StartCoroutine(ShowCoroutine(levelForLoad, callback));

        return LoadScreenShowTime;
    }
    
    protected virtual IEnumerator ShowCoroutine(LevelId nextLevel, Action callback)
    {
        yield return new WaitForSeconds(LoadScreenShowTime);
        
        callback?.Invoke();
    }

    public float Hide(Action callback)
    {
        StartCoroutine(HideCoroutine(callback));

        return LoadScreenHideTime;
    }

    protected virtual IEnumerator HideCoroutine(Action callback)
    {
        yield return new WaitForSeconds(LoadScreenHideTime);
        IsLoadScreenShowed = false;
        
        callback?.Invoke();
    }
}
