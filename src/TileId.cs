/// <summary>
/// Kind of board tile by its connected sides (the older PlateTile): FixingData groups its tile
/// templates by every value.
/// </summary>
public enum TileId
{
    End,
    Straight,
    Corner,
    Tee,
    Cross
}
