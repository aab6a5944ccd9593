/*
 * Info window for one engine, wagon or ship, opened with a TechnicsInfoWindowContext giving the
 * item kind, its catalogue id and an optional inventory item to sell. OnOpened resolves the id to
 * a WagonItem or TransportItem, fills image, caption, description and three ratings, then fills
 * the lower grid: trains list their non-tender wagons, other kinds list the rewards of contracts
 * that use the item. The sell button hands the inventory item on to the sell window.
 */
using Drameren;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITechnicsInfoWindow : UIBaseWindow
{
	public enum TransportItemType
	{
		Train = 0,
		Vagon,
		Ship
	}

	/// <summary>
	/// OnOpened reads the context through an as-cast and uses it at once, so the object passed in
	/// must be of this type.
	/// </summary>
	public sealed class TechnicsInfoWindowContext
	{
		public TransportItemType m_itemType;

		public int m_itemId;

		public IInventoryItem m_iiSellItem;
	}

	[SerializeField]
	private UIBaseButton m_closeButton;

	[SerializeField]
	private UIBaseButton m_screenPlane;

	[SerializeField]
	private UIWindowCaption m_WindowCaption;

	[SerializeField]
	private UILabel m_itemDescription;

	[SerializeField]
	private UIBaseImage m_itemImage;

	[SerializeField]
	private TransportItemType m_itemType;

	[SerializeField]
	private UIRatingOld m_raiting;

	[SerializeField]
	private UIRatingOld m_property;

	[SerializeField]
	private UIRatingOld m_quality;

	[SerializeField]
	private UIAllignedGridPlus m_resourcesGrid;

	[SerializeField]
	private UIBaseButton m_vagonsGridLeftButton;

	[SerializeField]
	private UIBaseButton m_vagonsGridRightButton;

	[SerializeField]
	private UIGridPlus m_vagonsGrid;

	[SerializeField]
	private UIDraggablePanel m_draggablePanel;

	[SerializeField]
	private UIBaseButton m_sellButton;

	[SerializeField]
	private GameObject m_ItemSlot;

	/// <summary>
	/// Catalogue entry for the context id; from it exactly one of m_engine or m_wagon is set,
	/// chosen by item kind and runtime type.
	/// </summary>
	public BaseItem m_technicsItem;

	private TransportItem m_engine;

	private WagonItem m_wagon;

	private IInventoryItem m_iiSellItem;

	protected override void OnOpened(object contextObj)
	{
		m_closeButton.OnButtonClick += OnCloseButtonClick;
		m_screenPlane.OnButtonClick += OnCloseButtonClick;
		TechnicsInfoWindowContext technicsInfoWindowContext = contextObj as TechnicsInfoWindowContext;
		m_itemType = technicsInfoWindowContext.m_itemType;
		m_iiSellItem = technicsInfoWindowContext.m_iiSellItem;
		// The sell option appears only for an unoccupied item that is not broken; wagons and
		// engines are checked for Broken, any other item counts as sellable. When shown, the item
		// slot is raised 40 units to make room.
		if (m_sellButton != null && m_ItemSlot != null && m_iiSellItem != null && !m_iiSellItem.Occupied)
		{
			bool flag = true;
			if (m_iiSellItem is TransportWagon)
			{
				TransportWagon transportWagon = m_iiSellItem as TransportWagon;
				flag = !transportWagon.Broken;
			}
			if (m_iiSellItem is TransportEngine)
			{
				TransportEngine transportEngine = m_iiSellItem as TransportEngine;
				flag = !transportEngine.Broken;
			}
			if (flag)
			{
				m_sellButton.gameObject.SetActive(true);
				m_sellButton.OnButtonClick += OnSellButtonClick;
				m_ItemSlot.transform.localPosition += new Vector3(0f, 40f, 0f);
			}
		}
		m_technicsItem = PrefabData<ItemManager>.Instance.GetItem(technicsInfoWindowContext.m_itemId);
		// A context marked Vagon that resolves to a TransportItem falls through to the engine
		// branch; an item that is neither closes the window before any field is filled.
		if (m_itemType == TransportItemType.Vagon && m_technicsItem is WagonItem)
		{
			m_wagon = (m_technicsItem as WagonItem);
		}
		else if (m_technicsItem is TransportItem)
		{
			m_engine = (m_technicsItem as TransportItem);
		}
		else
		{
			Close();
			return;
		}
		m_itemImage.TextureId = m_technicsItem.m_itemId;
		m_WindowCaption.text = LocMan.GetStr(m_technicsItem.m_itemNameKey);
		m_itemDescription.text = LocMan.GetStr(m_technicsItem.m_itemDescriptionKey);
		FillRaitingsTable();
		// Non-train kinds get a scrollable reward row when the scene has a wagon grid and a static
		// reward grid otherwise.
		if (m_itemType == TransportItemType.Train)
		{
			m_vagonsGridLeftButton.OnButtonClick += OnScrollLeft;
			m_vagonsGridRightButton.OnButtonClick += OnScrollRight;
			CreateVagonsList();
		}
		else if (m_vagonsGrid != null)
		{
			m_vagonsGridLeftButton.OnButtonClick += OnScrollLeft;
			m_vagonsGridRightButton.OnButtonClick += OnScrollRight;
			CreateResourceDragList();
		}
		else
		{
			CreateResourceList();
		}
	}

	/// <summary>
	/// Closes this window first, then opens the sell window with the same inventory item.
	/// </summary>
	private void OnSellButtonClick(UIBaseControl obj)
	{
		if (m_iiSellItem != null)
		{
			Close();
			WindowsManager.Instance.OpenWindow("UISellItemWindow", m_iiSellItem, false);
		}
	}

	private void OnScrollLeft(UIBaseControl obj)
	{
		// Each click scrolls a fixed 1.5; nothing happens if no draggable panel is assigned.
		if (m_draggablePanel != null)
		{
			m_draggablePanel.Scroll(-1.5f);
		}
	}

	private void OnScrollRight(UIBaseControl obj)
	{
		if (m_draggablePanel != null)
		{
			m_draggablePanel.Scroll(1.5f);
		}
	}

	protected override void OnClosed()
	{
		m_closeButton.OnButtonClick -= OnCloseButtonClick;
		if (m_itemType == TransportItemType.Train)
		{
			m_vagonsGridLeftButton.OnButtonClick -= OnScrollLeft;
			m_vagonsGridRightButton.OnButtonClick -= OnScrollRight;
		}
	}

	/// <summary>
	/// Property means wagon capacity for wagons, wagon count limit for train engines and capacity
	/// for other engines; quality is reliability.
	/// </summary>
	private void FillRaitingsTable()
	{
		int itemLevel = m_technicsItem.m_itemLevel;
		int ratingProperty = (m_itemType == TransportItemType.Vagon) ? m_wagon.m_Capacity : ((m_engine.m_transportType == TransportType.Train) ? m_engine.m_WagonCountLimit : m_engine.m_Capacity);
		int ratingQuality = (m_itemType == TransportItemType.Vagon) ? m_wagon.GetReliability() : m_engine.GetReliability();
		m_raiting.SetRating(itemLevel);
		m_property.SetRating(ratingProperty);
		m_quality.SetRating(ratingQuality);
	}

	/// <summary>
	/// Lists what contracts using this item pay: a silver icon if any of them gives game money,
	/// then one icon per distinct reward item id in first-seen order. Contracts rewarding items 5,
	/// 7 and 7, 9 give silver (if money is paid) then 5, 7, 9. Ids with no catalogue item are
	/// skipped.
	/// </summary>
	private void CreateResourceList()
	{
		if (m_itemType == TransportItemType.Train)
		{
			return;
		}
		Tools.DestroyAllChildren(m_resourcesGrid.gameObject);
		// A contract counts if the item id appears among its wagon ids or its transport ids.
		List<ContractItem> list = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(true).Where((ContractItem c) => c.m_wagonIds.Contains(m_technicsItem.m_itemId) || c.m_transportIds.Contains(m_technicsItem.m_itemId)).ToList();
		if (list.Any((ContractItem c) => c.m_rewardMoneyGame > 0))
		{
			UIResourceItem uIResourceItem = Tools.CreateBigResourceItem(m_resourcesGrid.gameObject);
			if (uIResourceItem != null)
			{
				uIResourceItem.Init(UIResourceItem.SILVER, 0);
				uIResourceItem.EnablePrice = false;
			}
		}
		List<int> list2 = new List<int>();
		foreach (ContractItem item in list)
		{
			foreach (ItemPrice rewardItem in item.m_rewardItems)
			{
				if (!list2.Contains(rewardItem.m_ItemId))
				{
					list2.Add(rewardItem.m_ItemId);
				}
			}
		}
		foreach (int item2 in list2)
		{
			BaseItem item3 = PrefabData<ItemManager>.Instance.GetItem(item2);
			if (item3 != null)
			{
				UIResourceItem uIResourceItem2 = Tools.CreateBigResourceItem(m_resourcesGrid.gameObject);
				if (uIResourceItem2 != null)
				{
					uIResourceItem2.Init(item3.m_itemId, 0);
					uIResourceItem2.EnablePrice = false;
				}
			}
		}
		m_resourcesGrid.Reposition();
	}

	/// <summary>
	/// Same contents as CreateResourceList, placed in the wagon grid instead; each icon's button
	/// gets UIDragPanelContents tied to the draggable panel so that dragging on an icon scrolls the
	/// row.
	/// </summary>
	private void CreateResourceDragList()
	{
		Tools.DestroyAllChildren(m_vagonsGrid.gameObject);
		List<ContractItem> list = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(true).Where((ContractItem c) => c.m_wagonIds.Contains(m_technicsItem.m_itemId) || c.m_transportIds.Contains(m_technicsItem.m_itemId)).ToList();
		if (list.Any((ContractItem c) => c.m_rewardMoneyGame > 0))
		{
			UIResourceItem uIResourceItem = Tools.CreateBigResourceItem(m_vagonsGrid.gameObject);
			if (uIResourceItem != null)
			{
				uIResourceItem.Init(UIResourceItem.SILVER, 0);
				uIResourceItem.EnablePrice = false;
				UIBaseButton componentInChildren = uIResourceItem.GetComponentInChildren<UIBaseButton>();
				if (componentInChildren != null)
				{
					componentInChildren.gameObject.AddComponent<UIDragPanelContents>();
					componentInChildren.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
				}
			}
		}
		List<int> list2 = new List<int>();
		foreach (ContractItem item in list)
		{
			foreach (ItemPrice rewardItem in item.m_rewardItems)
			{
				if (!list2.Contains(rewardItem.m_ItemId))
				{
					list2.Add(rewardItem.m_ItemId);
				}
			}
		}
		foreach (int item2 in list2)
		{
			BaseItem item3 = PrefabData<ItemManager>.Instance.GetItem(item2);
			if (item3 != null)
			{
				UIResourceItem uIResourceItem2 = Tools.CreateBigResourceItem(m_vagonsGrid.gameObject);
				if (uIResourceItem2 != null)
				{
					uIResourceItem2.Init(item3.m_itemId, 0);
					uIResourceItem2.EnablePrice = false;
					UIBaseButton componentInChildren2 = uIResourceItem2.GetComponentInChildren<UIBaseButton>();
					if (componentInChildren2 != null)
					{
						componentInChildren2.gameObject.AddComponent<UIDragPanelContents>();
						componentInChildren2.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
					}
				}
			}
		}
		m_vagonsGrid.Reposition();
	}

	/// <summary>
	/// Loads the engine's wagon ids, drops tenders and sorts by ascending m_sortIndex, so indices
	/// 3, 1, 2 show as 1, 2, 3; each row is made draggable like the reward icons.
	/// </summary>
	private void CreateVagonsList()
	{
		if (m_itemType != TransportItemType.Train)
		{
			return;
		}
		List<WagonItem> list = new List<WagonItem>();
		foreach (int wagonId in m_engine.m_wagonIds)
		{
			list.Add(PrefabData<ItemManager>.Instance.GetItem(wagonId) as WagonItem);
		}
		list.RemoveAll((WagonItem w) => w.m_isTender);
		list.Sort((WagonItem x, WagonItem y) => x.m_sortIndex - y.m_sortIndex);
		Tools.DestroyAllChildren(m_vagonsGrid.gameObject);
		GameObject original = Resources.Load("prefabs/GUI/Windows/GridItems/TrainsInfoVagonItem") as GameObject;
		foreach (WagonItem item in list)
		{
			GameObject gameObject = Tools.Instantiate(original, m_vagonsGrid.gameObject);
			UITrainsInfoVagonItem component = gameObject.GetComponent<UITrainsInfoVagonItem>();
			component.ResourceNameLabel.text = LocMan.GetStr(item.m_itemNameKey);
			component.ResourceIcon.TextureId = item.m_itemId;
			component.gameObject.AddComponent<UIDragPanelContents>();
			component.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
		}
		m_vagonsGrid.Reposition();
	}

	private void CloseWindow()
	{
		Close();
	}

	/// <summary>
	/// Closing by button or screen plane also turns off route selection mode; the sell path calls
	/// Close directly and does not.
	/// </summary>
	private void OnCloseButtonClick(UIBaseControl obj)
	{
		RouteManager.Instance.DeactivateSelectionMode();
		CloseWindow();
	}
}
