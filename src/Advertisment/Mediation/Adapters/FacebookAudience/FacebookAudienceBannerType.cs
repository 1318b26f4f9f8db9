namespace Advertisment.Mediation.Adapters.FacebookAudience
{
    /// <summary>
    /// Which Audience Network banner the mediation makes: the standard AdView banner or the native
    /// banner drawn by the game.
    /// </summary>
    public enum FacebookAudienceBannerType
    {
        Banner,
        NativeBanner
    }
}
