/*
 * Shows one owned item in a collection: its localized name, the amount in the player's inventory
 * slot and its texture.
 */
using UnityEngine;

public class UICollectionItem : MonoBehaviour
{
	[SerializeField] private UILabel m_itemNameLabel;
	[SerializeField] private UILabel m_itemAmountLabel;
	[SerializeField] private UIBaseImage m_itemImage;

	public void Init(int itemId)
	{
		BaseItem itemData = PrefabData<ItemManager>.Instance.GetItem(itemId);
		// D6 pads the id to six digits, e.g. 42 becomes 000042.
		gameObject.name = itemId.ToString("D6");
		m_itemNameLabel.text = LocMan.GetStr(itemData.m_itemNameKey);
		InventorySlot slot = InventoryManager.Instance.GetSlot(itemId);
		m_itemAmountLabel.text = "x" + slot.Amount.ToString();
		m_itemImage.TextureId = itemId;
	}
}
