/// <summary>
/// State of a fixing tool: lying in its slot, dragged by the finger, or working on a part. A tool
/// let go is Idle again and goes back to its start position in its slot; the code names that
/// return Free, the same state.
/// </summary>
public enum ToolState
{
    Idle,
    InDrag,
    InUse,
    Free = Idle
}
