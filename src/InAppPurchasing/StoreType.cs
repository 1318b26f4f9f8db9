namespace InAppPurchasing
{
    /// <summary>
    /// The store a build buys from; UnityStore picks it from the platform and the purchasing
    /// module's app store.
    /// </summary>
    public enum StoreType
    {
        AppStore,
        GooglePlay,
        Amazon
    }
}
