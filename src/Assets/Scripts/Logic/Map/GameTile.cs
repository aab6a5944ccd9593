using UnityEngine;

/// <summary>
/// Клетка карты и то, что на ней растёт.
/// </summary>
public class GameTile
{
    public enum NeighborTile
    {
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    private GameGrid m_Grid;

    public GameTile(GameGrid grid, int id)
    {
        m_Grid = grid;
        Id = id;
    }

    public int Id { get; private set; }

    public ForestView Forest { get; set; }

    public GameTile GetNeighbor(NeighborTile neighbor)
    {
        Vector2 coords = GameGrid.TileIdToCoords(Id);
        int x = (int)coords.x, y = (int)coords.y;
        switch (neighbor)
        {
            case NeighborTile.Left: x--; y++; break;
            case NeighborTile.Right: x++; y--; break;
            case NeighborTile.TopLeft: x--; break;
            case NeighborTile.TopRight: y--; break;
            case NeighborTile.BottomLeft: y++; break;
            case NeighborTile.BottomRight: x++; break;
        }
        int id = GameGrid.CoordsToTileId(x, y);
        return id < 0 ? null : m_Grid.GetTile(id);
    }
}
