/*
 * Shows one modification's image and localized name from a BaseItem.
 */
using UnityEngine;

public class UIAllModificationWindowModificationItem : MonoBehaviour
{
    [SerializeField]
    private UIBaseImage m_ItemImage;
    [SerializeField]
    private UILabel m_ItemName;

    public void Init(BaseItem item)
    {
        m_ItemImage.TextureId = item.m_itemId;
        m_ItemName.text = LocMan.GetStr(item.m_itemNameKey);
    }
}
