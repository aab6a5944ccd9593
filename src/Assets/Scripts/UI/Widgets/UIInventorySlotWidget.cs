/*
 * Shows one inventory slot's item image, amount and localized name. It keeps them current by
 * subscribing to the bound slot's add and remove events.
 */
using UnityEngine;
using Drameren;

public class UIInventorySlotWidget : UIDataWidget<InventorySlot>
{
	#region Serialization
	[SerializeField]
	private UIBaseImage   m_ItemImage;
	[SerializeField]
	private UILabel	      m_AmountLabel;
	[SerializeField]
	private UILabel       m_NameLabel;
	
	public UIBaseImage ItemImage { get { return m_ItemImage; } }
	public UILabel AmountLabel { get { return m_AmountLabel; } }
	public UILabel NameLabel { get { return m_NameLabel; } }
	#endregion	
	
	protected override void OnDataChanging()
	{
		base.OnDataChanging();
		// Unsubscribes from the outgoing slot before the reference is replaced, so a former slot
		// stops refreshing this widget.
		if (Data != null)
		{
			Data.OnItemAdd -= OnSlotChanged;
			Data.OnItemRemove -= OnSlotChanged;
		}
	}
	
	protected override void OnDataChanged()
	{
		base.OnDataChanged();
		if (Data != null)
		{
			Data.OnItemAdd += OnSlotChanged;
			Data.OnItemRemove += OnSlotChanged;
		}
		Refresh();
	}
	
	private void OnSlotChanged(InventorySlot sender, int amount)
	{
		Refresh();
	}
	
	public void Refresh()
	{
		if (Data != null)
		{
			if (ItemImage)
				ItemImage.TextureId = Data.ItemId;
			
			if (AmountLabel)
				AmountLabel.text = Data.Amount.ToString();
			
			if (NameLabel)
				NameLabel.text = LocMan.GetStr( Data.Item.m_itemNameKey );
		}
		else
		{
			if (ItemImage)
				ItemImage.TextureId = 0;
			
			if (AmountLabel)
				AmountLabel.text = string.Empty;
			
			if (NameLabel)
				NameLabel.text = string.Empty;
		}
	}
}
