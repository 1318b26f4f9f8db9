/*
 * Sets up the main menu. Awake builds a new game cycle. Start either animates the computer and
 * character in or teleports them into place; for a finished or empty cycle arriving from Level1
 * without full content, it first shows the full-version popup. ResetCurrentCycle runs once on each
 * path, and in the popup case only after that popup closes.
 */
using System.Collections;
using Advertisment.Additional;
using Common.ContentService;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class MainMenuController : MonoBehaviour
{
    [Inject]
    private readonly CycleController _cycleController;

    [Inject]
    private readonly CheatPanel _cheatPanel;

    [Inject]
    private readonly LevelChanger _levelChanger;

    [Inject]
    private readonly AdvertismentBannerController _adBannerController;

    [Inject]
    private readonly PopupManager _popupManager;

    [Inject]
    private readonly IContentService _contentService;

    [SerializeField]
    private DedusComputer _dedusPC;

    [SerializeField]
    private Transform _dedusChar;

    private void Awake()
    {
        // Done in Awake so the cycle exists before Start calls _dedusPC.Init, which reads the
        // cycle's mini-game entry.
        _cycleController.GenerateNewCycle();
    }

    private void Start()
    {
        _adBannerController.Show();

        _dedusPC.Init();

        if (_cycleController.CycleComplete || _cycleController.CycleEmpty)
        {
            if (_levelChanger.PreviousScene == LevelId.Level1 && !_contentService.IsUnlockAll)
            {
                PlayerPrefs.SetInt("Popup.FullVersion.NeedToHidePaidSubscribeButtons", 1);
                _popupManager.ShowPopup(PopupId.FullVersion);
                _popupManager.OnPopupClose += PopupCloseHandler;
                // Returning here defers both the animation and ResetCurrentCycle to
                // PopupCloseHandler.
                return;
            }
            else
            {
                StartCoroutine(StartAnimationPc());
            }
        }
        else
        {
            // A cycle still in progress skips the intro and shows the final layout at once.
            _dedusPC.Teleport();
            _dedusChar.transform.DOLocalMove(Vector3.zero, 0);
        }

        _cycleController.ResetCurrentCycle();
    }

    private void PopupCloseHandler(PopupId popupId)
    {
        if (popupId == PopupId.FullVersion)
        {
            // Other popups are ignored; the handler removes itself only when the full-version
            // popup closes, so it acts once.
            _popupManager.OnPopupClose -= PopupCloseHandler;

            StartCoroutine(StartAnimationPc());
            _cycleController.ResetCurrentCycle();
        }
    }

    private IEnumerator StartAnimationPc()
    {
        yield return new WaitForSeconds(0.75f);
        _dedusPC.Move();
        yield return new WaitForSeconds(0.5f);
        _dedusChar.transform.DOLocalMove(Vector3.zero, 1);
    }

    private void OnGUI()
    {
        // Debug builds only: the button resets every action to Init and reloads the main menu.
        if (!Debug.isDebugBuild)
        {
            return;
        }

        var style = GUI.skin.GetStyle("Button");
        style.fontSize = _cheatPanel.FontSize;

        if (GUI.Button(_cheatPanel.CustomButtonPos, "Generate\nnew cycle", style))
        {
            foreach (var gameAct in _cycleController.GameCycle)
            {
                gameAct.Value.State = ActionState.Init;
            }

            _levelChanger.StartLoadLevel(LevelId.MainMenu);
        }
    }
}
