/*
 * Load screen made of four corner doors and a logo panel. Showing slides the doors from the
 * off-screen corners to the centre and then raises the logo; hiding reverses this.
 * IsLoadScreenShowed is set at the start of showing and cleared partway through hiding, and each
 * callback runs after its sequence's last wait.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class LoadScreenCustomManager : LoadscreenManager
{
    [SerializeField]
    private Transform _upLeftDoor;

    [SerializeField]
    private Transform _downLeftDoor;

    [SerializeField]
    private Transform _upRightDoor;

    [SerializeField]
    private Transform _downRightDoor;

    [SerializeField]
    private Transform _logoDoor;

    [SerializeField]
    private GameObject _loadLabel;

    [Inject]
    private readonly SoundManager _soundManager;

    protected override IEnumerator ShowCoroutine(LevelId nextLevel, System.Action callback)
    {
        IsLoadScreenShowed = true;
        _soundManager.PlaySfx("s_loading");

        _loadLabel.SetActive(false);

        _upLeftDoor.localPosition = new Vector3(-15, 15, 0);
        _downLeftDoor.localPosition = new Vector3(-15, -15, 0);
        _upRightDoor.localPosition = new Vector3(15, 15, 0);
        _downRightDoor.localPosition = new Vector3(15, -15, 0);
        _logoDoor.localPosition = new Vector3(0, -15, 0);

        // Waiting a frame lets the reset off-screen positions render before the closing tweens
        // start.
        yield return new WaitForEndOfFrame();

        _upLeftDoor.DOLocalMove(Vector3.zero, 0.5f);
        _downLeftDoor.DOLocalMove(Vector3.zero, 0.5f);
        _upRightDoor.DOLocalMove(Vector3.zero, 0.5f);
        _downRightDoor.DOLocalMove(Vector3.zero, 0.5f);

        yield return new WaitForSeconds(0.5f);

        _loadLabel.SetActive(true);
        _logoDoor.DOLocalMove(Vector3.zero, 0.5f);

        yield return new WaitForSeconds(0.5f);

        // Runs about 1 s after the doors start closing, once the logo is in place.
        callback?.Invoke();
    }

    protected override IEnumerator HideCoroutine(System.Action callback)
    {
        _logoDoor.DOLocalMove(new Vector3(0, -15, 0), 1);

        yield return new WaitForSeconds(0.5f);

        _loadLabel.SetActive(false);

        _upLeftDoor.DOLocalMove(new Vector3(-15, 15, 0), 0.5f);
        _downLeftDoor.DOLocalMove(new Vector3(-15, -15, 0), 0.5f);
        _upRightDoor.DOLocalMove(new Vector3(15, 15, 0), 0.5f);
        _downRightDoor.DOLocalMove(new Vector3(15, -15, 0), 0.5f);

        // Only 0.2 s of the 0.5 s door opening has passed when the flag is cleared and the
        // callback runs, so the doors are still moving at that point.
        yield return new WaitForSeconds(0.2f);

        IsLoadScreenShowed = false;

        callback?.Invoke();
    }
}
