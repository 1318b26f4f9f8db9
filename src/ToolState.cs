/// <summary>
/// State of a fixing tool: lying in its slot, dragged by the finger, working on a part, or let go
/// (a Free tool goes back to its start position).
/// </summary>
public enum ToolState
{
    Idle,
    InDrag,
    InUse,
    Free
}
