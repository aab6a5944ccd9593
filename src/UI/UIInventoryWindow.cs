/*
 * Lists the player's inventory in a scrolling list of pooled panels and rebuilds it when used
 * items run out. Opening waits for the end of the frame, builds the list and restores the saved
 * scroll position. Closing returns every panel to the shared pool, stops the pending coroutine and
 * unsubscribes the buttons. Refresh filters and sorts the visible crates, things and
 * administrators, pads the list with placeholders and binds one panel per entry. Panels report
 * item use and refresh requests back to the window.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections;

public class UIInventoryWindow : UIBaseWindow 
{
	[SerializeField]
	private UIBaseButton m_crossButton;
	[SerializeField]
	private UIBaseButton m_scrollUp;
	[SerializeField]
	private UIBaseButton m_scrollDown;
	[SerializeField]
	private UIListView m_ItemsListView;
	
	private List<UIInventoryItem> m_ItemPanels = new List<UIInventoryItem>();
	
	public sealed class Context
	{
		/// <summary>
		/// Written by GetContext and read back by the opening coroutine to restore where the list
		/// was scrolled.
		/// </summary>
		public float m_ScrollPosition;
	}
	
	protected override void OnOpened(object context)
	{
		m_ItemsListView.SetWindow(this);
		m_WindowCamera.m_disableClear = true;
		StartCoroutine(OnOpenedCoroutine());
		
		// Subscribed on each opening and removed in OnClosed, so the handlers are attached once
		// for each open window.
		m_crossButton.OnButtonClick += OnButtonCloseClicked;
		m_scrollUp.OnButtonClick += OnButtonScrollUp;
		m_scrollDown.OnButtonClick += OnButtonScrollDown;
	}
	
	protected override void OnClosed()
	{		
		DestroyAllItemPanels();
		// Also stops the opening coroutine, so a window closed before the end of its first frame
		// does not refresh afterwards.
		StopAllCoroutines();
		
		m_crossButton.OnButtonClick -= OnButtonCloseClicked;
		m_scrollUp.OnButtonClick -= OnButtonScrollUp;
		m_scrollDown.OnButtonClick -= OnButtonScrollDown;
	}
	
	private IEnumerator OnOpenedCoroutine()
	{
		yield return new WaitForEndOfFrame();
		
		var context = WindowContext as Context;
		Refresh();
		// Applied only after Refresh has filled the list view.
		m_ItemsListView.ScrollPosition = context.m_ScrollPosition;
	}
	
	private void OnButtonScrollUp(object data)
	{
		m_ItemsListView.ScrollUp();
	}
	
	private void OnButtonScrollDown(object data)
	{
		m_ItemsListView.ScrollDown();
	}
	
	private void OnButtonCloseClicked(object data)
	{
		Close();
	}
	
	public void Refresh()
	{		
		DestroyAllItemPanels();
		m_ItemsListView.Clear();
		
		var itemsToDisplay = GetItemsToDisplay();
		
		int count = itemsToDisplay.Count;
		int emptyCount = 0;
		// Pads with null placeholders. Fewer than 6 items are topped up to 6, so 4 items gain 2.
		// Otherwise the list grows to the next multiple of 3: 7 items gain 2 to make 9, and 9
		// items gain none.
		if (count < 6)
		{
			emptyCount = 6 - count;
		}
		else
		{
			emptyCount = (3 - count % 3) % 3;
		}
		for (int i = 0; i < emptyCount; i++)
		{
			itemsToDisplay.Add(null);
		}
		
		// Only the shortfall is pulled from the pool. DestroyAllItemPanels has just emptied
		// m_ItemPanels, so here this equals the full entry count.
		int panelsToCreateCount = itemsToDisplay.Count - m_ItemPanels.Count;
		
		for (int i = 0; i < panelsToCreateCount; i++)
		{
			CreateItemPanel();
		}
		
		for(int i = 0; i < itemsToDisplay.Count; ++i)
		{
			m_ItemsListView.AddItem(m_ItemPanels[i].gameObject);
			m_ItemPanels[i].gameObject.SetActive(true);
			// Real entries are named from the sort index padded to four digits plus the item id
			// padded to six. For example, sort index 12 and id 345 give "0012000345".
			m_ItemPanels[i].name = itemsToDisplay[i] != null ? 
				itemsToDisplay[i].Item.m_sortIndex.ToString("D4") + itemsToDisplay[i].Item.m_itemId.ToString("D6") : "Placeholder";
			m_ItemPanels[i].Init(itemsToDisplay[i], false, false, null);
		}
		
		for(int i = itemsToDisplay.Count; i < m_ItemPanels.Count; ++i)
		{
			m_ItemPanels[i].gameObject.SetActive(false);
		}
	}
	
	private List<IInventoryItem> GetItemsToDisplay()
	{
		var inventory = new List<InventorySlot>(InventoryManager.Instance.GetSlots()
		 	.Where(item => item.Amount > 0 && item.Visible && (item.Item.Type == BaseItem.ItemType.Crate || 
		                                                    item.Item.Type == BaseItem.ItemType.Thing ||
		                                                    item.Item.Type == BaseItem.ItemType.Administrator)));
		//sort inventory
		inventory.Sort();
		//hide crates that contain locked location rewards
		var result = new List<IInventoryItem>(inventory.Count);
		foreach (var upgradeAction in inventory)
		{
			if(upgradeAction.Item.Type == BaseItem.ItemType.Crate) 
			{
				CrateItem action = upgradeAction.Item as CrateItem;
				if (!action.ContainsAnyLockedLocationReward())
					result.Add(upgradeAction);
			}
			else
			{
				result.Add(upgradeAction);
			}
			
		}
		return result;
	}
	
	private void CreateItemPanel()
	{
		var panel = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
		// Puts the pooled panel on the list view's layer so it matches the list it is added to.
		NGUITools.SetLayer(panel, m_ItemsListView.gameObject.layer);
		var item = panel.AddComponent<UIInventoryItem>();
		item.OnItemUse += OnPanelItemUseHandler;
		item.OnRefresh += OnPanelRefreshHandler;
		m_ItemPanels.Add(item);
	}
	
	private void DestroyAllItemPanels()
	{
		foreach(var item in m_ItemPanels)
		{
			// The panel is detached and its GameObject is returned to the pool. Only the
			// UIInventoryItem component added by CreateItemPanel is destroyed, so the next pull
			// adds a fresh component with fresh subscriptions.
			item.transform.parent = null;
			WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, item.gameObject);
			Destroy(item);
		}		
		m_ItemPanels.Clear();
	}
	
	private void OnPanelItemUseHandler(UIInventoryItem inventoryItem, ItemPrice recievedItem)
	{
		if(recievedItem != null)
		{
			// The fly animation starts at the panel's position, converted from the list's camera
			// into the top layer camera.
			Vector3 flyStartPosition = Drameren.Tools.ConvertFromOneCameraToAnother(this.m_ItemsListView.ViewCamera, GUIManager.Instance.m_TopLayerCamera, inventoryItem.FlyShieldPosition.position);
			UiUtility.ShowFlyAnimationForItem(flyStartPosition, recievedItem.m_Amount, recievedItem.m_ItemId);
		}
		var inventorySlot = InventoryManager.Instance.GetSlot(inventoryItem.InventoryItem.Item.m_itemId);
		// Only a slot that has run out triggers a rebuild, which drops the panel because
		// GetItemsToDisplay skips zero amounts. A missing slot leaves the list as it is.
		if (inventorySlot != null && inventorySlot.Amount <= 0)
		{
			Refresh();
		}
	}

	private void OnPanelRefreshHandler(UIInventoryItem inventoryItem)
	{
		Refresh();
	}

	public override object GetContext()
	{
		return new Context { m_ScrollPosition = m_ItemsListView.ScrollPosition };
	}
}
