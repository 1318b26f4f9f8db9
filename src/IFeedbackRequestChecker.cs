namespace Feedback
{
    /// <summary>
    /// The checker that FeedbackInstaller binds next to the feedback controller: the game's own rule
    /// for when to ask the player for feedback. No code asks it anything yet.
    /// </summary>
    public interface IFeedbackRequestChecker
    {
    }
}
