/// <summary>
/// Which kind of build the app is: the content service of the build reports it. Kept in the global
/// namespace because some users (the logo windows) see it without importing Common.ContentService.
/// BuildVersionLabel prints the first letter of the name in lower case.
/// </summary>
public enum BuildType
{
    /// <summary>Paid build: everything open, no ads, no in-app purchases.</summary>
    Premium,

    /// <summary>Ads shown, no in-app purchases.</summary>
    AdsOnly,

    /// <summary>Free build with ads, unlocked by purchases and subscriptions.</summary>
    Freemium
}
