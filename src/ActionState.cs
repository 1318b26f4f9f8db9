/// <summary>
/// State of one step of the play cycle: Init until its scene's game controller starts it,
/// Started while it is played, Finished once done.
/// </summary>
public enum ActionState
{
    Init,
    Started,
    Finished
}
