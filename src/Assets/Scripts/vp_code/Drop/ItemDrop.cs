using System.Collections.Generic;

public class ItemDrop : Drop
{
	private bool m_LimitAmount;
	private GameTransactionContextType m_ContextType;
	private int m_ContextItemId;

	/// limitAmount: the inventory slot's amount limit applies when the drop is collected.
	public ItemDrop(int amount, int itemId, bool limitAmount, GameTransactionContextType contextType, int contextItemId) : base(amount)
	{
		ItemId = itemId;
		m_LimitAmount = limitAmount;
		m_ContextType = contextType;
		m_ContextItemId = contextItemId;
	}

	public int ItemId { get; private set; }

	public override int GetTextureId()
	{
		return ItemId;
	}

	public override string GetLocalizationKey()
	{
		BaseItem item = ItemManager.Instance.GetItem(ItemId);
		return item != null ? item.m_itemNameKey : string.Empty;
	}

	public override string GetCollectionPointId()
	{
		return GUIManager.Instance.GetDropCollectionPointKey(ItemManager.Instance.GetItem(ItemId));
	}

	protected override void Apply()
	{
		var pay = new Drameren.Pay { m_Items = new List<ItemPrice> { new ItemPrice(ItemId, Amount) } };
		Drameren.Tools.Deposit(pay, m_ContextType, m_ContextItemId, !m_LimitAmount);
	}
}
