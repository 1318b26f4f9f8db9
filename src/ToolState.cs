/// <summary>
/// State of a fixing or wash tool: lying in its slot, dragged by the finger, or working on a part.
/// </summary>
public enum ToolState
{
    Idle,
    InDrag,
    InUse,
    Free
}
