using System;
using System.Globalization;
using System.Text;
using Common.ContentService;
using Localization;
using UnityEngine;
using Zenject;

/// <summary>
/// Writes feedback mail to the support address: it opens a mail draft through a mailto: link, with
/// a subject naming the app and version and a body that ends with the app and device details.
/// </summary>
public class FeedbackController : IInitializable
{
    private const string AppNameKey = "Common.AppName";

    [Inject] private readonly ILocalizationController _localizationController;
    [Inject] private readonly IContentService _contentService;

    private string _deviceDetails;

    /// <summary>
    /// The device does not change while the app runs, so its details are collected once.
    /// </summary>
    private string DeviceDetails => _deviceDetails ?? (_deviceDetails = CollectDeviceDetails());

    /// <summary>
    /// The localized app name, or the app identifier while no text is known for it.
    /// </summary>
    private string AppName
    {
        get
        {
            var appName = _localizationController.GetText(AppNameKey);
            return string.IsNullOrEmpty(appName) || appName == AppNameKey ? Application.identifier : appName;
        }
    }

    private string Version => $"{Application.version} ({BuildVersionHolder.GetVersion()})";

    public void Initialize()
    {
        _deviceDetails = CollectDeviceDetails();
    }

    /// <summary>
    /// Opens the mail app with a draft to email. Subject and body are escaped for the link, so
    /// spaces, line breaks and "&amp;" reach the draft as written.
    /// </summary>
    public void OpenMailTemplate(string email, string subject, string body)
    {
        var url = string.Format("mailto:{0}?subject={1}&body={2}",
            email,
            Uri.EscapeDataString(subject ?? string.Empty),
            Uri.EscapeDataString(body ?? string.Empty));
        Application.OpenURL(url);
    }

    /// <summary>
    /// For example "My App feedback, v1.2 (45)".
    /// </summary>
    public string GetFeedbackSubject()
    {
        return $"{AppName} feedback, v{Version}";
    }

    /// <summary>
    /// Empty lines for the player's text, then the app and device details under a line.
    /// </summary>
    public string GetFeedbackBody()
    {
        var body = new StringBuilder();
        body.AppendLine();
        body.AppendLine();
        body.AppendLine();
        body.AppendLine("----------");
        body.AppendLine($"App: {AppName} ({Application.identifier})");
        body.AppendLine($"Version: {Version}, {_contentService.BuildType}");
        body.AppendLine($"Language: {_localizationController.CurrentLanguageCode}");
        body.Append(DeviceDetails);
        return body.ToString();
    }

    private string CollectDeviceDetails()
    {
        var details = new StringBuilder();
        details.AppendLine($"Platform: {Application.platform}");
        details.AppendLine($"Device: {DeviceInfo.DeviceType}");
        details.AppendLine(string.Format(CultureInfo.InvariantCulture, "Screen: {0}x{1}, {2:0} dpi",
            Screen.width, Screen.height, Screen.dpi));
        return details.ToString();
    }
}
