/*
 * Lays out a 14 by 11 grid of background tiles, 154 in all, as children of this object. Start
 * calls Rebuild, which destroys every child and then builds the grid again. Each tile gets the
 * primary location id unless an override entry matches its x and y, and it gets a texture name
 * built from its coordinates.
 */
using System.Linq;
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
	private const int X_TILE_COUNT = 14;
	private const int Y_TILE_COUNT = 11;

	[System.NonSerialized]
	private BackgroundTile[] m_backgroundTiles;

    [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("m_LocationId")]
    private int m_PrimaryTextureLocationId;

    [SerializeField]
    private TileTextureLocationOverride[] m_TextureLocationIdOverrides;

    [System.Serializable]
    class TileTextureLocationOverride
    {
        public int TileX;
        public int TileY;
        public int LocationId;
    }

    void Start()
	{
		Rebuild();
	}


	private void Build()
	{
		m_backgroundTiles = new BackgroundTile[X_TILE_COUNT*Y_TILE_COUNT];
		for (int x = 0; x < X_TILE_COUNT; x++)
		{
			for (int y = 0; y < Y_TILE_COUNT; y++)
			{
				// The index is row-major: x = 2, y = 1 gives 1 * 14 + 2 = 16, so the tile is named
				// _Tile[16]_02_01 and its texture name is 02_01.
				var index = (y * X_TILE_COUNT) + x;
				if (m_backgroundTiles[index] == null)
				{
					GameObject tileObject = new GameObject(string.Format("_Tile[{0}]_{1:D2}_{2:D2}", index, x, y));
					tileObject.transform.parent = transform;
					// Tiles are 504 units apart, matching the tile size, and each one sits 0.01
					// further along z by its index.
					tileObject.transform.localPosition = new Vector3(x * 504, y * 504, index*0.01f);
					
					m_backgroundTiles[index] = tileObject.AddComponent<BackgroundTile>();
					m_backgroundTiles[index].m_TileIndex = index;
                    var locationId = m_PrimaryTextureLocationId;
                    if (m_TextureLocationIdOverrides != null)
                    {
                        // When several overrides match the same coordinates, the first one wins.
                        var overrideLocation = m_TextureLocationIdOverrides.FirstOrDefault(i => i.TileX == x && i.TileY == y);
                        if (overrideLocation != null)
                        {
                            locationId = overrideLocation.LocationId;
                        }
                    }
                    m_backgroundTiles[index].Initialize(locationId, string.Format("{0:D2}_{1:D2}", x, y));
				}
			}
		}
	}

	public void Clean()
	{
		for (int childIndex = transform.childCount - 1; childIndex >= 0; childIndex--) 
		{
			Destroy(transform.GetChild(childIndex).gameObject);
		}
		m_backgroundTiles = null;
	}
	
	public void Rebuild()
	{
		Clean();
		Build();
	}
}
