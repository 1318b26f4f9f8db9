namespace InAppPurchasing
{
    /// <summary>
    /// The products the game sells. InAppDictionary maps each one to its store id and data.
    /// </summary>
    public enum InAppProduct
    {
        FullVersion,
        DisableAds,
        FullVersionSubscription_week,
        FullVersionSubscription_month,
        FullVersionSubscription_year
    }
}
