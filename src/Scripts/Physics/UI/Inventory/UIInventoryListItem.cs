/*
 * Shows an item's id, name, description, inventory count and texture on plain labels, with "none"
 * placeholders when the id is unknown.
 */
using UnityEngine;

public class UIInventoryListItem : MonoBehaviour
{
    #region SERIALIZED FIELDS
    [SerializeField]
    private UILabel m_ItemId;
    [SerializeField]
    private UILabel m_ItemName;
    [SerializeField]
    private UILabel m_ItemDescription;
    [SerializeField]
    private UILabel m_ItemCount;
    [SerializeField]
    private UITexture m_TextureItem;

    #endregion


    #region Methods

    #region PUBLIC METHODS

    public void DisplayItem(int itemId)
    {
        BaseItem item = ItemManager.Instance.GetItem(itemId);

        if (item == null)
        {
            m_ItemId.text = "id: none";
            m_ItemName.text = "name: none";
            m_ItemDescription.text = "desc: none";
            m_ItemCount.text = "count: none";

            SetItemTexture(null);
        }
        else
        {
            m_ItemId.text = "id: " + item.m_itemId.ToString();
            m_ItemName.text = "name: " + LocMan.GetStr(item.m_itemNameKey);
            m_ItemDescription.text = "desc: " + LocMan.GetStr(item.m_itemDescriptionKey);
            // The count comes from the inventory slot for this item id, so GetSlot is expected to
            // return a slot even when none are owned.
            m_ItemCount.text = "count: " + InventoryManager.Instance.GetSlot(item.m_itemId).Amount.ToString();

            SetItemTexture(ImageManager.Instance.GetTexture(item.m_itemId));
        }
    }

    /// <summary>
    /// Releases the texture taken in DisplayItem so ImageManager is not left holding it.
    /// </summary>
    void OnDestroy()
    {
        SetItemTexture(null);
    }

    #endregion


    #region PRIVATE METHODS

    /// <summary>
    /// Each texture obtained from ImageManager is released before it is replaced, so every
    /// GetTexture in DisplayItem is paired with one ReleaseTexture. Passing null only releases the
    /// current one.
    /// </summary>
    private void SetItemTexture(Texture texture)
    {
        if (m_TextureItem == null)
        {
            return;
        }

        if (m_TextureItem.mainTexture != null)
        {
            ImageManager.Instance.ReleaseTexture(m_TextureItem.mainTexture);
        }

        m_TextureItem.mainTexture = texture;
    }
    #endregion

    #endregion
}
