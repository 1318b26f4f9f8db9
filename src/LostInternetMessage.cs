/// <summary>
/// What IInternetConnection.CheckConnection shows when there is no connection, before it calls the
/// caller's onFailed.
/// </summary>
public enum LostInternetMessage
{
    /// <summary>Nothing is shown; the caller handles it (a retry, its own popup).</summary>
    none,

    /// <summary>A dialog saying a link or page cannot be opened offline.</summary>
    transition,

    /// <summary>A dialog saying a video ad cannot be watched offline.</summary>
    watchAds,

    /// <summary>Nothing is shown here; the caller shows its own short tip in onFailed.</summary>
    Tip,

    /// <summary>A general "no connection" dialog.</summary>
    Dialog,

    /// <summary>Nothing is shown.</summary>
    Silence
}
