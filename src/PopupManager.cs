/*
 * Keeps a stack of pop-up screens, with the last element on top, and drives the shared PopupCamera
 * around it. ShowPopup first hides a top pop-up that is shown, then creates the new one through
 * the registered PopupFactory and pushes it. ClosePopup hides the top one, and CompleteClosePopup
 * destroys it and re-shows the one beneath or, with none left, turns the camera off. Camera input
 * is off while a pop-up hides or shows, and it comes back on in each completion callback.
 * ShowPopup does nothing until RegisterFactory has been called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine;

public class PopupManager : MonoBehaviour
{
    public event Action<PopupId> OnPopupShow;
    public event Action<PopupId> OnPopupHide;
    public event Action<PopupId> OnPopupClose;

    public PopupCamera PopupCamera => _popupCamera;
    public bool IsAnyPopupsOpened => _popupsStack.Any();
    /// <summary>
    /// Falls back to PopupId.Win when the stack holds nothing.
    /// </summary>
    public PopupId LastPopupId
    {
        get
        {
            if (_popupsStack.IsNullOrEmpty())
                return PopupId.Win;
            else
                return _popupsStack.Last().PopupData.PopupId;
        }
    }

    [Inject] protected readonly LevelChanger _levelChanger;
    [Inject(Optional = true)] protected readonly SoundManager _soundManager;

    [SerializeField] private PopupCamera _popupCamera;
    [SerializeField] protected float popupsOffset = 80;

    protected PopupFactory _popupFactory;
    /// <summary>
    /// The last element is the top pop-up; those beneath were deactivated by HidePopup but kept so
    /// they can be shown again.
    /// </summary>
    protected List<AbstractPopupScreen> _popupsStack = new List<AbstractPopupScreen>();


    protected virtual void OnEnable()
    {
        _levelChanger.OnStartLoad += StartLoad;
        PopupCamera.CameraEnabled = false;
    }

    protected virtual void OnDisable()
    {
        _levelChanger.OnStartLoad -= StartLoad;
    }

    /// <summary>
    /// Destroys every stacked pop-up at once, without calling Hide or raising close events, then
    /// hides the dummy, turns off the blocker and restores input.
    /// </summary>
    protected virtual void StartLoad(LevelId levelId)
    {
        _popupsStack.ForEach(screen =>
        {
            if (screen != null && screen.gameObject != null)
                Destroy(screen.gameObject);
        });

        _popupsStack.Clear();

        PopupCamera.HideDummy();
        PopupCamera.BlockColliderEnabled = false;
        PopupCamera.InputEnabled = true;
    }

    public virtual void ShowPopup(PopupId popupId, Action callback = null, params object[] args)
    {
        if (_popupFactory == null)
            return;

        // With a shown pop-up on top, hide it first and re-enter ShowPopup from the hide callback;
        // the hidden one stays in the stack beneath the new one.
        if (IsAnyPopupsOpened && _popupsStack.Last().IsShown)
        {
            HidePopup(() =>
            {
                ShowPopup(popupId, callback, args);
            });
        }
        else
        {
            PopupData popupData = _popupFactory.GetPopupData(popupId);

            if (popupData == null)
                return;

            AbstractPopupScreen createdPopupScreen = _popupFactory.Create(popupData, args);

            _popupsStack.Add(createdPopupScreen);
            // FindIndex gives the new pop-up's stack index, so each pop-up sits 5 units nearer
            // than the one below. The third pop-up, at index 2, gets z = 80 - 2 * 5 = 70 with the
            // default offset.
            createdPopupScreen.transform.localPosition = new Vector3(0, 0, popupsOffset - (_popupsStack.FindIndex(a => a == createdPopupScreen) * 5f));
            PopupCamera.CameraEnabled = true;
            PopupCamera.InputEnabled = false;

            if (createdPopupScreen.Settings.PopupType == PopupType.Full)
                PopupCamera.ShowDummy();

            PopupCamera.BlockColliderEnabled = true;

            createdPopupScreen.Show(popupData, () =>
            {
                callback?.Invoke();
                _popupCamera.InputEnabled = true;
            });

            // Raised straight after Show is called, before its completion callback runs.
            PopupShowEvent(popupId);
        }

        // Music is lowered to 0.5 on every call, including the hide path. CompleteClosePopup
        // restores it to 1 when the stack empties.
        if (_soundManager != null)
            _soundManager.ChangeSoundVolume(SoundKeyType.tag, SoundManager.MusicTag, 0.5f, 0.1f);
    }

    public virtual void ClosePopup(Action callback = null)
    {
        if (!IsAnyPopupsOpened)
            return;

        AbstractPopupScreen popup = _popupsStack.Last();
        PopupCamera.InputEnabled = false;

        // A pop-up with close confirmation asks first; declining only restores input and leaves
        // the stack as it is.
        if (popup is PopupScreenWindowWithCloseConfirmation confirmPopup)
        {
            confirmPopup.AskToClosePopup(() =>
            {
                popup.Hide(() =>
                {
                    // The stack is popped before the callback and close event, so handlers already
                    // see the next pop-up as LastPopupId. Input is turned on first, as revealing the
                    // next pop-up turns it off until that one is shown.
                    PopupCamera.InputEnabled = true;
                    CompleteClosePopup();
                    callback?.Invoke();
                    PopupCloseEvent(popup.PopupData.PopupId);
                });
            }, () =>
            {
                PopupCamera.InputEnabled = true;
            });
        }
        else
        {
            popup.Hide(() =>
            {
                PopupCamera.InputEnabled = true;
                CompleteClosePopup();
                callback?.Invoke();
                PopupCloseEvent(popup.PopupData.PopupId);
            });
        }
    }

    /// <summary>
    /// Unlike ClosePopup, the pop-up stays in the stack, only deactivated, so CompleteClosePopup can
    /// show it again later.
    /// </summary>
    protected virtual void HidePopup(Action callback)
    {
        // With nothing open, the callback is never invoked.
        if (!IsAnyPopupsOpened)
            return;

        PopupCamera.InputEnabled = false;

        AbstractPopupScreen popup = _popupsStack.Last();

        popup.Hide(() =>
        {
            popup.gameObject.SetActive(false);
            // Turned on before the callback, which may show the next pop-up with input off.
            PopupCamera.InputEnabled = true;
            callback?.Invoke();
            // Raised after the callback, so when the callback shows the next pop-up, its show
            // event fires before this hide event.
            PopupHideEvent(popup.PopupData.PopupId);
        });
    }

    /// <summary>
    /// id is a stack index counted from the bottom, and an index past the end is ignored. Removal
    /// raises no events and leaves the camera unchanged.
    /// </summary>
    public virtual void RemovePopupFromStack(int id)
    {
        if (_popupsStack.Count <= id)
            return;

        AbstractPopupScreen popup = _popupsStack[id];

        _popupsStack.Remove(popup);
        Destroy(popup.gameObject);
    }

    /// <summary>
    /// Index Count - 2 is the pop-up just under the top, for example index 1 in a stack of three.
    /// </summary>
    public virtual void RemovePenultPopupFromStack() => RemovePopupFromStack(_popupsStack.Count - 2);

    public virtual void RemoveAllFromStack()
    {
        // Removes every pop-up whose IsShown is false, searching again after each RemoveAt so the
        // index stays valid; shown ones stay.
        while (_popupsStack.Any(obj => !obj.IsShown))
        {
            int indexObjToRemove = _popupsStack.FindIndex(obj => !obj.IsShown);
            AbstractPopupScreen objToRemove = _popupsStack[indexObjToRemove];

            _popupsStack.RemoveAt(indexObjToRemove);
            Destroy(objToRemove.gameObject);
        }
    }

    protected virtual void CompleteClosePopup()
    {
        AbstractPopupScreen closedPopup = _popupsStack.Last();
        _popupsStack.Remove(closedPopup);
        Destroy(closedPopup.gameObject);

        if (IsAnyPopupsOpened)
        {
            AbstractPopupScreen popup = _popupsStack.Last();

            PopupCamera.InputEnabled = false;

            popup.gameObject.SetActive(true);

            popup.Show(popup.PopupData, () =>
            {
                _popupCamera.InputEnabled = true;
            });

            PopupShowEvent(popup.PopupData.PopupId);

            // The dummy stays up only when the revealed pop-up is Full.
            if (popup.Settings.PopupType != PopupType.Full)
                PopupCamera.HideDummy();
        }
        else
        {
            PopupCamera.HideDummy();
            PopupCamera.CameraEnabled = false;
            PopupCamera.BlockColliderEnabled = false;

            if (_soundManager != null)
                _soundManager.ChangeSoundVolume(SoundKeyType.tag, SoundManager.MusicTag, 1, 0.1f);
        }
    }

    protected void PopupShowEvent(PopupId popupId) => OnPopupShow?.Invoke(popupId);
    protected void PopupHideEvent(PopupId popupId) => OnPopupHide?.Invoke(popupId);
    protected void PopupCloseEvent(PopupId popupId) => OnPopupClose?.Invoke(popupId);

    public void RegisterFactory(PopupFactory popupFactory) => _popupFactory = popupFactory;
}
