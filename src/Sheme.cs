/*
 * Serializable data for a circuit layout: a list of tiles, each recording which of its four sides
 * connect, where a tile with no connection counts as IsNull.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Sheme
{
    public List<ShemeTile> Tiles = new List<ShemeTile>();
}

[Serializable]
public class ShemeTile
{
    public bool RightConnect;
    public bool DownConnect;
    public bool LeftConnect;
    public bool UpConnect;

    public bool IsNull => !RightConnect && !DownConnect && !LeftConnect && !UpConnect;
}
