/*
 * Shows one required item's texture with how many the player owns against how many are needed.
 */
using UnityEngine;

public class UIPrerequisiteItem : MonoBehaviour
{
	[SerializeField] private UIBaseImage m_itemTexture;
	[SerializeField] private UILabel m_itemAmountLabel;

	public void Init(ItemPrice itemData)
	{
		InventorySlot slot = InventoryManager.Instance.GetSlot(itemData.m_ItemId);
		gameObject.name = itemData.m_ItemId.ToString("D6");
		m_itemTexture.TextureId = itemData.m_ItemId;
		// For example, owning 3 of a required 5 reads 3/5.
		m_itemAmountLabel.text = slot.Amount.ToString() + "/" + itemData.m_Amount.ToString();
	}

}
