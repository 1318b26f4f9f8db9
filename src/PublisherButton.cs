/*
 * On click, runs an internet connection check and hands it InternetSuccesses, which logs a green
 * debug message and opens ServicesIds.PublisherURL.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PublisherButton : AbstractButton
{
    [Inject] private readonly IDebugService _debugService;
    [Inject] private readonly IInternetConnection _internetConnection;

    protected override void ButtonAction() => _internetConnection.CheckConnection(InternetSuccesses, null, LostInternetMessage.transition);

    protected void InternetSuccesses()
    {
        _debugService.Log("Переход по ссылке на издателя", Color.green);
        Application.OpenURL(ServicesIds.PublisherURL);
    }
}
