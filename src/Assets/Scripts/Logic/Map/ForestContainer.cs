using UnityEngine;

/// <summary>
/// Контейнер леса локации: создаёт лес из префаба локации и раскладывает его по клеткам сетки.
/// </summary>
public class ForestContainer : BaseContainer
{
    public const string PathToPrefabs = "Prefabs/Forest/Forest_";

    public void CreateAllForest(int instanceItemId)
    {
        DeleteAllChildObjects();
        GameObject prefab = DynamicContentProvider.Load(PathToPrefabs + instanceItemId) as GameObject;
        if (prefab == null)
        {
            Debug.LogWarning("Cannot load forest prefab for location " + instanceItemId);
            return;
        }
        GameObject forest = Instantiate(prefab) as GameObject;
        forest.transform.parent = transform;
        GameGrid grid = GameManager.Instance.m_gameGrid;
        foreach (ForestView view in forest.GetComponentsInChildren<ForestView>(true))
        {
            view.transform.position = new Vector3(0f, 0f, GameGrid.ForestTopLayer) + GameGrid.GetTileBottomCoord(view.m_TileId);
            GameTile tile = grid.GetTile(view.m_TileId);
            if (tile != null)
            {
                tile.Forest = view;
            }
            view.EnableBaseForest();
        }
    }
}
