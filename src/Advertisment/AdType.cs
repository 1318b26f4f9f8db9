namespace Advertisment
{
    /// <summary>
    /// Kind of ad. Read by name from the mediation and cross-promo JSON, and its name is part of the
    /// cached cross-promo image names ("Banner_en.png").
    /// </summary>
    public enum AdType
    {
        None,
        Banner,
        Interstitial,
        Rewarded
    }
}
