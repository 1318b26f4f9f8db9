/// <summary>
/// State of a breakable: a board part, a patch of dirt, a branch, or a wash layer on the
/// helicopter.
/// </summary>
public enum BreakState
{
    NONE,

    /// <summary>Working, nothing to do.</summary>
    Fixed,

    /// <summary>Broken and still in its socket: to be unscrewed or desoldered.</summary>
    Broken,

    /// <summary>Dirty: to be cleaned with the sponge.</summary>
    Dirty,

    /// <summary>Taken out of its socket, on its way to the trash box.</summary>
    Stolen,

    /// <summary>New part waiting to be dragged onto a free socket.</summary>
    Installion,

    /// <summary>New part in its socket, still to be screwed or soldered.</summary>
    Installed,

    /// <summary>A wash layer that has been cleaned away.</summary>
    Clear,

    /// <summary>A branch stuck in the helicopter's frame, to be pulled off with the pliers.</summary>
    Framework
}
