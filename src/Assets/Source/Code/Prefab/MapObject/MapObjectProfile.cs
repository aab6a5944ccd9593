using System;

/// <summary>
/// Placement of a map object (city, mine, map building, map quarter): its id (also its route node id) and tile.
/// </summary>
[Serializable]
public class MapObjectProfile
{
    public int m_Id;
    public int m_TileId;
}
