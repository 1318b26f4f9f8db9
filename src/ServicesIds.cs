using UnityEngine;

/// <summary>
/// Addresses and keys of the outside services the app talks to.
/// </summary>
public static class ServicesIds
{
    /// <summary>
    /// The Google Play licence public key (base64) given to the store for receipt checks. None is
    /// shipped with this source.
    /// </summary>
    public const string GooglePlayRSAToken = "";

    /// <summary>
    /// The publisher's page.
    /// </summary>
    public const string PublisherURL = "https://studio.example/";

    /// <summary>
    /// The app's store page, where the user rates it.
    /// </summary>
    public static string VotingURL
    {
        get { return "https://play.google.com/store/apps/details?id=" + Application.identifier; }
    }
}
