/// <summary>
/// Mini-games, named like their scenes. Saved as an int under "LastMainMiniGame".
/// BaseFixingRoom comes first: with a single main mini-game ActMiniGame's "not the last one" pick
/// finds nothing and falls back to the default value, which is then still the board repair.
/// </summary>
public enum MiniGameId
{
    /// <summary>Circuit board repair, the main mini-game of every appliance.</summary>
    BaseFixingRoom,

    /// <summary>Helicopter wash, the final mini-game of the cycle.</summary>
    HeliWashRoom,

    /// <summary>Spark-catching game (CatchSparksController), set in its scene.</summary>
    CatchSparks
}
