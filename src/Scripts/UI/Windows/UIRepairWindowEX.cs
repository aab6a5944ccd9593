/*
 * Prices and repairs either the single item from the context or every broken vehicle that shares
 * its item id. Two checkboxes switch m_WindowState, and each real switch calls Refresh. Refresh
 * passes the unit price to Pay.Multiply with the count of matching broken engines or wagons, then
 * rebuilds the clock and price cells. The repair button follows the same state. In one-item mode
 * the item checks and starts its own repair. In all mode the withdrawal is checked for the
 * multiplied price and each matching vehicle is repaired.
 */
using System;
using UnityEngine;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using Drameren;


public class UIRepairWindowEX : UIBaseWindow, ITestScriptEntity
{
	private enum RepairWindowState
	{
		RepairOne,
		RepairAll
	}

	public IRepairableItem m_RepairableItem {
		get;
		private set;
	}

	// close button
	[SerializeField]
	private UIBaseButton m_CloseButton;
	
	[SerializeField]
	private UIAllignedGridPlus m_ResourceList;
	
	[SerializeField]
	private UIBaseButton m_RepairButton;
	
	[SerializeField]
	private GameObject m_Time;
	
	[SerializeField]
	private UICheckbox m_RepairOneCheckBox;
	[SerializeField]
	private UICheckbox m_RepairAllCheckBox;

	/// <summary>
	/// Starts in single-item mode; only the checkbox handlers change it.
	/// </summary>
	private RepairWindowState m_WindowState = RepairWindowState.RepairOne;
	
	protected override void OnOpened(object context)
	{
		m_RepairableItem = context as IRepairableItem;
		
		m_CloseButton.OnButtonClick += OnCloseButtonClick;
		m_RepairOneCheckBox.OnCheckboxClick += HandleOnRepairOneCheckboxClick;
		m_RepairAllCheckBox.OnCheckboxClick += HandleOnRepairAllCheckboxClick;
		m_RepairButton.OnButtonClick += OnBuildButtonClick;
		
		
		Refresh();
		
	}

	private void HandleOnRepairAllCheckboxClick (UICheckbox arg1, bool arg2)
	{
		// A refresh happens only when a box becomes checked and names a different mode, so
		// unchecking or re-clicking the current mode does nothing.
		if (arg2 && m_WindowState != RepairWindowState.RepairAll) {
			m_WindowState = RepairWindowState.RepairAll;
			Refresh();
		}
	}
	
	private void HandleOnRepairOneCheckboxClick (UICheckbox arg1, bool arg2)
	{
		if (arg2 && m_WindowState != RepairWindowState.RepairOne) {
			m_WindowState = RepairWindowState.RepairOne;
			Refresh();
		}
	}

	private void SetTime(float inTime)
	{
		
		Tools.DestroyAllChildren(m_Time.transform);
		UIResourceItem resItem = Tools.CreateResourceItem(m_Time, "ResourceItem");			
		resItem.Init(UIResourceItem.CLOCK,(int)inTime, true);
	}
	
	private void Refresh()
	{
		Tools.DestroyAllChildren(m_ResourceList.transform);
		
		Pay price = m_RepairableItem.RepairPrice;

		if (m_WindowState == RepairWindowState.RepairAll) {
			// Engines count only if they share the item id, are Broken and are in the Broken
			// engine state. Wagons need Broken and WaitingForRepair. For any other item type the
			// single price stays.
			if (m_RepairableItem.Item is TransportItem)
				price = Pay.Multiply (price, TransportManager.Instance.Engines.Count (x => x.ItemData.m_itemId == m_RepairableItem.Item.m_itemId && x.Broken && x.State == TransportEngineState.Broken));
			else if (m_RepairableItem.Item is WagonItem)
				price = Pay.Multiply (price, TransportManager.Instance.Wagons.Count (x => x.ItemData.m_itemId == m_RepairableItem.Item.m_itemId && x.Broken && x.RepairState == RepairState.WaitingForRepair));
		} 
		
		
		// The clock shows the item's single repair duration in both modes.
		SetTime(m_RepairableItem.RepairDuration);
		float cnt = 0;
		if (price.m_RealMoney > 0)
		{
			UIResourceItem resItem = Tools.CreateResourceItem(m_ResourceList.gameObject, "ResourceItem");			
			resItem.EnableLackWithPrice = false;
			resItem.Init(UIResourceItem.GOLD, price.m_RealMoney, true);
			cnt++;
		}
		
		if (price.m_GameMoney > 0)
		{
			UIResourceItem resItem = Tools.CreateResourceItem(m_ResourceList.gameObject, "ResourceItem");
			resItem.EnableLackWithPrice = false;			
			resItem.Init(UIResourceItem.SILVER, price.m_GameMoney, true);
			cnt++;
		}
		
		// sprite for "Build" button
		var buildButtonSprite = m_RepairButton.GetComponentInChildren<UISprite>();
		// The gold sprite is used whenever the shown, possibly multiplied, price includes real
		// money, otherwise blue.
		buildButtonSprite.spriteName = price.m_RealMoney > 0 ? "gold_button" : "blue_button";
		
		foreach (var itemPrice in price.m_Items)
		{
			if (itemPrice.m_Amount > 0)
			{
				UIResourceItem resItem = Tools.CreateResourceItem(m_ResourceList.gameObject, "ResourceItem");
				resItem.EnableLackWithPrice = false;				
				resItem.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
				cnt++;
			}
		}
		
		if (cnt > m_ResourceList.maxPerLine && m_ResourceList.maxPerLine > 0)
		{
			float more = 0;
			cnt = cnt - m_ResourceList.maxPerLine;
			while (cnt > 0)
			{
				cnt = cnt - m_ResourceList.maxPerLine;
				more += m_ResourceList.cellHeight;
			}
		}
		m_ResourceList.repositionNow = true;
	}

	private void OnCloseButtonClick(UIBaseControl obj)
	{
		Close();
	}
	
	private void OnBuildButtonClick(UIBaseControl obj)
	{
		if (m_WindowState == RepairWindowState.RepairAll) {
			var price = m_RepairableItem.RepairPrice;

			if (m_RepairableItem.Item is TransportItem)
			{
				// The matching engines are collected again at click time and materialized with
				// ToList, so the same set is both priced and repaired.
				var engines = TransportManager.Instance.Engines.Where (x => x.ItemData.m_itemId == m_RepairableItem.Item.m_itemId && 
					x.Broken && x.State == TransportEngineState.Broken).ToList ();
				
				price = Pay.Multiply (price, engines.Count);

				// The retry callback re-runs this whole handler, recomputing the list and the
				// price before withdrawing again.
				Action reacton = () => this.OnBuildButtonClick(obj);
				if (Tools.CheckWithdraw(price, "shop_purpose_repair", m_RepairableItem.Item.m_itemNameKey, reacton))
				{
					foreach (var engine in engines)
					{
						// An engine that is still being exploited is taken out of exploitation
						// before its repair starts.
						if (engine.Exploitable) {
							TransportManager.Instance.ExploitController.FinishExploiting(engine);
						}

						engine.StartRepairing();
					}
					Close();
				}
			}
			else if (m_RepairableItem.Item is WagonItem)
			{
				var wagons = TransportManager.Instance.Wagons.Where (x => x.ItemData.m_itemId == m_RepairableItem.Item.m_itemId && 
				                                                     x.Broken && x.RepairState == RepairState.WaitingForRepair).ToList ();
				
				price = Pay.Multiply (price, wagons.Count);
				
				Action reacton = () => this.OnBuildButtonClick(obj);
				if (Tools.CheckWithdraw(price, "shop_purpose_repair", m_RepairableItem.Item.m_itemNameKey, reacton))
				{
					foreach (var wagon in wagons)
					{
						wagon.StartRepairing();
					}
					Close();
				}
			}
		}
		else {
			// Single-item mode defers entirely to the item's own check and start, with the same
			// re-entering retry callback.
			Action reaction = () => OnBuildButtonClick(obj);
			if (m_RepairableItem.CheckStartRepairing(reaction))
			{
				m_RepairableItem.StartRepairing();
				Close();
			}
		}
	}
	
	public bool CallEvent (ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		// Routes only the repair button id, sending the event's string value as a message name to
		// the repair button.
		if (componentIdentifier == ComponentId.ButtonRepair)
		{
			m_RepairButton.SendMessage(eventIdentifier.GetStringValue ());
			return true;
		}
		return false;
	}
}
