/*
 * Holds the popup cameras, toggles global tk2d UI input and the whole camera object, and fades a
 * dimming sprite whose collider blocks input. ShowDummy and HideDummy share one tween field, and a
 * playing fade is killed before a new one starts. The collider turns on when a fade-in starts and
 * off only after a fade-out completes.
 */
using DG.Tweening;
using UnityEngine;

public class PopupCamera : MonoBehaviour
{
    [Header("Camera")]
    [SerializeField] private new Camera camera;
    [SerializeField] private tk2dCamera tk2dCamera;
    [SerializeField] private tk2dUICamera tk2dUiCamera;

    public new Camera Camera => camera;
    public tk2dCamera Tk2dCamera => tk2dCamera;
    public tk2dUICamera Tk2dUiCamera => tk2dUiCamera;

    public bool InputEnabled
    {
        // Uses the tk2dUIManager singleton, so it affects all tk2d UI input, not just this camera.
        get => tk2dUIManager.Instance.InputEnabled;
        set => tk2dUIManager.Instance.InputEnabled = value;
    }

    [Space(10)]
    [Header("Dummy")]
    [SerializeField] private UniversalSprite dummySprite;
    [SerializeField] private float dummyAlpha = 0.7f;
    [SerializeField] private float dummyShowTime = 0.2f;
    [SerializeField] private float dummyHideTime = 0.1f;
    [SerializeField] private Collider dummyCollider;

    public bool BlockColliderEnabled
    {
        get => dummyCollider.enabled;
        set => dummyCollider.enabled = value;
    }

    private Tween dummyTween;

    public bool CameraEnabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public virtual void ShowDummy()
    {
        if (dummyTween != null && dummyTween.IsPlaying())
        {
            dummyTween.Kill();
        }

        dummyTween = dummySprite
            .SetAlpha(dummyAlpha, dummyShowTime)
            .OnStart(() => { BlockColliderEnabled = true; })
            .OnComplete(() => { dummyTween = null; });
    }

    public virtual void HideDummy()
    {
        if (dummyTween != null && dummyTween.IsPlaying())
        {
            dummyTween.Kill();
        }

        // If a later ShowDummy kills this fade, its completion never runs and the collider stays
        // on.
        dummyTween = dummySprite.SetAlpha(0f, dummyHideTime).OnComplete(
            () =>
            {
                dummyTween = null;
                BlockColliderEnabled = false;
            });
    }
}
