/// <summary>
/// Phase of the board repair: take the broken parts out, fix the dirty ones, put the new parts in,
/// done.
/// </summary>
public enum FixingPhaseId
{
    Decomposition,
    Fixing,
    Assembly,
    Complete
}
