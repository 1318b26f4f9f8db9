namespace Advertisment.Mediation.Crosspromo
{
    /// <summary>
    /// What closing a cross-promo banner does. Read by name from the cross-promo JSON.
    /// </summary>
    public enum CrosspromoCloseActionType
    {
        /// <summary>Opens the action's Url.</summary>
        Url,

        /// <summary>Starts buying the in-app product whose id is in the action's Url.</summary>
        InApp,

        Popup
    }
}
