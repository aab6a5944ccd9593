/*
 * Fills a grid with one UIInventoryListItem per item id. The grid can be cleared by destroying its
 * children.
 */
using UnityEngine;

public class UIInventoryList : MonoBehaviour
{
    #region SERIALIZED FIELDS

    [SerializeField]
    private UIInventoryListItem m_inventoryListItemPrefab;

    #endregion


    #region Methods

    #region PUBLIC METHODS

    // Очищаем список
    public void ClearList()
    {
        Drameren.Tools.DestroyAllChildren(transform);
    }

    // Добавляем предмет в список
    public void AddItem(int itemId)
    {
        // The copy is parented to this object with its scale and position reset, and the UIGrid on
        // the same object then lays it out on its next reposition.
        GameObject item = Drameren.Tools.Instantiate(m_inventoryListItemPrefab.gameObject, gameObject, Vector3.zero, HideFlags.None);
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;

        UIInventoryListItem inventoryListItem = item.GetComponent<UIInventoryListItem>();
        inventoryListItem.DisplayItem(itemId);

        UIGrid grid = GetComponent<UIGrid>();
        grid.repositionNow = true;
    }
    #endregion

    #endregion
}
