using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Изометрическая сетка карты: перевод номера клетки в координаты и клетки карты.
/// </summary>
public class GameGrid : MonoBehaviour
{
    public const int GRID_SIZE = 96;
    public const float TILE_HALF_WIDTH = 64f;
    public const float TILE_HALF_HEIGHT = 32f;
    public const float MAP_CENTER_X = GRID_SIZE * TILE_HALF_WIDTH;

    public const float BuildingsLayer = -20f;
    public const float ForestTopLayer = -40f;
    public const float CityTopLayer = -60f;
    public const float MapShieldLayer = -200f;

    private Dictionary<int, GameTile> m_Tiles = new Dictionary<int, GameTile>();

    public static Vector2 TileIdToCoords(int tileId)
    {
        return new Vector2(tileId % GRID_SIZE, tileId / GRID_SIZE);
    }

    public static int CoordsToTileId(int x, int y)
    {
        return (x < 0 || y < 0 || x >= GRID_SIZE || y >= GRID_SIZE) ? -1 : y * GRID_SIZE + x;
    }

    public static Vector3 GetTileCenterCoord(Vector2 coords)
    {
        return new Vector3((coords.x - coords.y) * TILE_HALF_WIDTH + MAP_CENTER_X, -(coords.x + coords.y + 1f) * TILE_HALF_HEIGHT, 0f);
    }

    public static Vector3 GetTileBottomCoord(Vector2 coords)
    {
        return GetTileCenterCoord(coords) - new Vector3(0f, TILE_HALF_HEIGHT, 0f);
    }

    public static Vector3 GetTileBottomCoord(int tileId)
    {
        return GetTileBottomCoord(TileIdToCoords(tileId));
    }

    public GameTile GetTile(int tileId)
    {
        if (tileId < 0 || tileId >= GRID_SIZE * GRID_SIZE)
        {
            return null;
        }
        GameTile tile;
        if (!m_Tiles.TryGetValue(tileId, out tile))
        {
            tile = new GameTile(this, tileId);
            m_Tiles[tileId] = tile;
        }
        return tile;
    }
}
