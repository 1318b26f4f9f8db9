/*
 * Hides its own game object once ads are off. This happens at start if ads are already disabled,
 * or later when the content service raises either the ads-disabled event or the unlock-all event.
 */
using UnityEngine;
using Zenject;
using Common.ContentService;

public class ButtonNoAdsWatcher : MonoBehaviour
{
    [Inject] private readonly IContentService _content;

    private void OnEnable()
    {

        _content.OnAdsDisabled += UnlockAllHandler;
        _content.OnUnlockAll += UnlockAllHandler;
    }

    private void Start()
    {
        if (_content.AdsEnabled == false)
        {
            UnlockAllHandler();
        }
    }

    private void UnlockAllHandler()
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        _content.OnAdsDisabled -= UnlockAllHandler;
        _content.OnUnlockAll -= UnlockAllHandler;
    }
}
