namespace Advertisment.Mediation
{
    /// <summary>
    /// The ad networks the mediation can use for a zone. Read by name from the mediation JSON.
    /// </summary>
    public enum MediationNetwork
    {
        Yandex,
        AdMob,
        AppLovin,
        FacebookAudience,
        UnityAds,
        Crosspromo
    }
}
