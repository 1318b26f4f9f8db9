namespace PushNotifications
{
    /// <summary>
    /// Decides whether the popup that asks the player to allow notifications should be shown now.
    /// </summary>
    public interface IPushRequestChecker
    {
        bool CheckPushRequest();
    }
}
