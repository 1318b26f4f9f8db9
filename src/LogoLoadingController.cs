/*
 * Startup flow: plays the logo animation, then shows an intro movie when the language code is
 * "ru", then loads the main menu without a load screen. The store connection starts in Start and
 * runs alongside the logo.
 */
using System.Collections;
using Advertisment;
using InAppPurchasing;
using Localization;
using Logo.DefaultScreens;
using UnityEngine;
using Zenject;

public class LogoLoadingController : MonoBehaviour
{
    [Inject]
    private readonly LevelChanger _levelChanger;

    [Inject]
    private readonly InAppController _inAppController;

    [Inject]
    private readonly ILocalizationController _localizationController;

    [SerializeField]
    private LogoController _logoController;

    [SerializeField]
    private GameObject _logoCamera;

    [SerializeField]
    private GameObject _bgCameral;

    void Awake()
    {
        Application.targetFrameRate = 60;
        _bgCameral.SetActive(false);
        _logoCamera.SetActive(true);
        _logoController.OnEnd += OnLogoAnimationEndHandler;
        _logoController.StartLogoCycle();

    }

    void Start()
    {
         _inAppController.Store.Connection();
    }

    private void OnLogoAnimationEndHandler()
    {
        // Unsubscribing first means a repeated OnEnd cannot start a second video and menu load.
        _logoController.OnEnd -= OnLogoAnimationEndHandler;

        _bgCameral.SetActive(true);
        _logoCamera.SetActive(false);

        StartCoroutine(PlayVideo());
    }

    private IEnumerator PlayVideo()
    {
        if (_localizationController.CurrentLanguageCode == "ru")
        {
            yield return new WaitForSeconds(2);

            // Screens wider than 1000 px get the 720 file and others the 480 one; any input
            // cancels playback.
            Handheld.PlayFullScreenMovie(Screen.width > 1000 ? "Intro_720.mp4" : "Intro_480.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput,
                FullScreenMovieScalingMode.AspectFill);

            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();

        // Reached on both branches, so users with other languages go to the menu after a single
        // frame.
        _levelChanger.StartLoadLevel(LevelId.MainMenu, withLoadScreen: false);
    }
}
