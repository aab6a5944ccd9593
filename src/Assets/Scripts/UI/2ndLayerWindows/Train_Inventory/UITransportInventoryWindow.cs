/*
 * Shows the transport inventory as one scrolling list of panels, filtered by a selected section
 * (water, train, wagon, air or administrator). Refresh is the single rebuild path: it returns
 * every panel to the shared pool or destroys it, then appends panels in a fixed order (service
 * panels, crates, broken, occupied, regular items, a trailing buy panel), points at a highlighted
 * item, and updates the tab lamps. Opening reads a Context at end of frame, rebuilds, and only
 * then attaches button and tab handlers. Section changes, focus, engine exchanges, item use and
 * repair events all call back into Refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorvoRiaUtils.Enumerations;

/// <summary>
/// CallEvent provides the ITestScriptEntity side, routing scripted events to the close button, the
/// tabs or an item panel's buttons.
/// </summary>
public class UITransportInventoryWindow : UIBaseWindow, ITestScriptEntity
{
	// ------------------------------------------------------------------------
	// Inspector fields
	// ------------------------------------------------------------------------

	[SerializeField]
	private UIBaseButton m_crossButton;

	[SerializeField]
	private UIBaseButton m_scrollUp;

	[SerializeField]
	private UIBaseButton m_scrollDown;

	/// <summary>
	/// Receives every panel built by Refresh, in build order, and provides the scroll position
	/// saved in the Context.
	/// </summary>
	[SerializeField]
	private UIListView m_ItemsListView;

	// ------------------------------------------------------------------------
	// Public fields
	// ------------------------------------------------------------------------

	public UITransportInventoryWindow.InventorySection m_InventorySection = InventorySection.Train;

	// ------------------------------------------------------------------------
	// Private fields
	// ------------------------------------------------------------------------

	[SerializeField]
	private UICheckbox[] ModeSelectors = new UICheckbox[6];

	/// <summary>
	/// Both arrays are indexed by the InventorySection numeric value (Water 0, Train 1, Wagon 2,
	/// Air 3, Administrator 4); slot 5 is never read here.
	/// </summary>
	[SerializeField]
	private UISprite[] ModeLights = new UISprite[6];

	/// <summary>
	/// Regular item panels; these are the only panels that ItemPanels and the Info and Upgrade
	/// cases of CallEvent search.
	/// </summary>
	private List<UIInventoryItem> m_ItemPanels = new List<UIInventoryItem>();

	/// <summary>
	/// Pooled panels for crates whose contents match the current section.
	/// </summary>
	private List<UIInventoryItem> m_ItemCratePanels = new List<UIInventoryItem>();

	/// <summary>
	/// Pooled panels for occupied engines or wagons, searched as a fallback when highlighting.
	/// </summary>
	private List<UIInventoryItem> m_OccupiedItemPanels = new List<UIInventoryItem>();

	/// <summary>
	/// Pooled repair panels, searched when highlighting broken items and by the Repair case of
	/// CallEvent.
	/// </summary>
	private List<UIRepairableItem> m_BrokenItemPanels = new List<UIRepairableItem>();

	/// <summary>
	/// Buy and academy panels made by UIItemPanel.CreatePanel; PushAllPanels destroys them rather
	/// than returning them to the pool.
	/// </summary>
	private List<GameObject> m_ServiceItems = new List<GameObject>();

	/// <summary>
	/// Item to scroll to and point at on the next Refresh; ProcessHighlightedItem consumes it and
	/// sets it back to null.
	/// </summary>
	private BaseItem m_HighlightedItem;

	/// <summary>
	/// Chooses whether the highlight search looks in the broken panels (true) or the regular and
	/// occupied panels (false).
	/// </summary>
	private bool m_HighlightBroken = true;

	/// <summary>
	/// Set only after OnOpenedCoroutine has read the context and attached handlers, so focus events
	/// before that skip Refresh.
	/// </summary>
	private bool m_IsInit;

	/// <summary>
	/// Running position counter used as the zero-padded name prefix of every panel; Refresh resets
	/// it to 0 before each rebuild.
	/// </summary>
	private int m_PanelIndex;

	// ------------------------------------------------------------------------
	// Nested types
	// ------------------------------------------------------------------------

	public enum InventorySection
	{
		/// <summary>
		/// The numeric values double as indices into ModeSelectors and ModeLights, so reordering
		/// these members changes which tab and lamp each section uses.
		/// </summary>
		Water,
		Train,
		Wagon,
		Air,
		Administrator
	}

	/// <summary>
	/// State passed in when the window opens and returned by GetContext so the window can be
	/// reopened at the same section and scroll.
	/// </summary>
	public sealed class Context
	{
		public InventorySection m_InventorySection;

		/// <summary>
		/// Restored only when no highlighted item is given, because highlighting does its own
		/// scrolling.
		/// </summary>
		public float m_ItemListScroll;

		/// <summary>
		/// When set, Refresh scrolls to this item's panel and shows a pointer on it.
		/// </summary>
		public BaseItem m_HighlightedItem;

		/// <summary>
		/// Defaults to true, so a Context built by GetContext searches broken panels if a
		/// highlighted item is later set on it.
		/// </summary>
		public bool m_HighlightBroken = true;
	}

	// ------------------------------------------------------------------------
	// Properties
	// ------------------------------------------------------------------------

	public List<UIInventoryItem> ItemPanels
	{
		// Returns the live list, which is emptied and refilled on every Refresh.
		get
		{
			return this.m_ItemPanels;
		}
	}

	public UIListView ItemsListView
	{
		get
		{
			return this.m_ItemsListView;
		}
	}

	// ------------------------------------------------------------------------
	// Event handling
	// ------------------------------------------------------------------------

	protected override void OnOpened(object context)
	{
		// Context is read in the coroutine after a frame ends; the list view, camera flag and
		// engine-exchange event are set up immediately.
		StartCoroutine(OnOpenedCoroutine());
		this.m_ItemsListView.SetWindow(this);
		this.m_WindowCamera.m_disableClear = true;
		// OnClosed removes this subscription; engine exchanges trigger a full rebuild while the
		// window is open.
		TransportManager.Instance.OnEngineExchange += OnEngineExchanged;
	}

	protected override void OnFocused()
	{
		base.OnFocused();
		// Before m_IsInit is set the opening coroutine has not yet built the list, so focus does
		// nothing.
		if (this.m_IsInit)
		{
			StartCoroutine(OnFocusCoroutine());
		}
	}

	private IEnumerator OnFocusCoroutine()
	{
		// Defers the rebuild to end of frame, the same as the opening path.
		yield return new WaitForEndOfFrame();
		this.Refresh();
	}

	private IEnumerator OnOpenedCoroutine()
	{
		yield return new WaitForEndOfFrame();
		// The cast assumes the window was opened with a Context; the fields below copy it into
		// window state before the first Refresh.
		Context context = this.WindowContext as Context;
		this.m_HighlightBroken = context.m_HighlightBroken;
		this.m_HighlightedItem = context.m_HighlightedItem;
		this.m_InventorySection = context.m_InventorySection;
		this.Refresh();
		// With a highlighted item, ProcessHighlightedItem has already scrolled to its panel or to
		// the start, so the saved scroll would overwrite that.
		if (context.m_HighlightedItem == null)
		{
			this.m_ItemsListView.ScrollPosition = context.m_ItemListScroll;
		}
		// Checked before any onStateChange handler is attached, so this initial check does not
		// reach the section handlers; the index matches the enum value.
		this.ModeSelectors[(int)this.m_InventorySection].isChecked = true;
		this.m_crossButton.OnButtonClick += this.OnButtonCloseClicked;
		this.m_scrollUp.OnButtonClick += OnButtonScrollUp;
		this.m_scrollDown.OnButtonClick += OnButtonScrollDown;
		// Selector indices match InventorySection values: 1 Train, 2 Wagon, 0 Water, 3 Air, 4
		// Administrator.
		this.ModeSelectors[1].onStateChange += OntrainSectionSelected;
		this.ModeSelectors[2].onStateChange += OnWagonSectionSelected;
		this.ModeSelectors[0].onStateChange += OnWaterSectionSelected;
		this.ModeSelectors[3].onStateChange += OnAirSectionSelected;
		this.ModeSelectors[4].onStateChange += OnAdministratorSectionSelected;
		// From here on, focus events rebuild the list.
		this.m_IsInit = true;
		yield break;
	}

	protected override void OnClosed()
	{
		// Guards against the manager being gone when the window closes.
		if (TransportManager.Instance != null)
		{
			TransportManager.Instance.OnEngineExchange -= OnEngineExchanged;
		}
		this.m_crossButton.OnButtonClick -= this.OnButtonCloseClicked;
		this.m_scrollUp.OnButtonClick -= OnButtonScrollUp;
		this.m_scrollDown.OnButtonClick -= OnButtonScrollDown;
		this.ModeSelectors[1].onStateChange -= OntrainSectionSelected;
		this.ModeSelectors[2].onStateChange -= OnWagonSectionSelected;
		this.ModeSelectors[0].onStateChange -= OnWaterSectionSelected;
		this.ModeSelectors[3].onStateChange -= OnAirSectionSelected;
		this.ModeSelectors[4].onStateChange -= OnAdministratorSectionSelected;
	}

	/// <summary>
	/// Tab handlers act only on a true state, so the tab being unchecked when another is picked
	/// changes nothing.
	/// </summary>
	private void OntrainSectionSelected(bool change)
	{
		if (change)
		{
			this.ChangeInventorySection(InventorySection.Train);
		}
	}

	private void OnWagonSectionSelected(bool change)
	{
		if (change)
		{
			this.ChangeInventorySection(InventorySection.Wagon);
		}
	}

	private void OnWaterSectionSelected(bool change)
	{
		if (change)
		{
			this.ChangeInventorySection(InventorySection.Water);
		}
	}

	private void OnAirSectionSelected(bool change)
	{
		if (change)
		{
			this.ChangeInventorySection(InventorySection.Air);
		}
	}

	private void OnAdministratorSectionSelected(bool change)
	{
		if (change)
		{
			this.ChangeInventorySection(InventorySection.Administrator);
		}
	}

	private void OnButtonScrollUp(object data)
	{
		this.m_ItemsListView.ScrollUp();
	}

	private void OnButtonScrollDown(object data)
	{
		this.m_ItemsListView.ScrollDown();
	}

	private void ChangeInventorySection(InventorySection mode)
	{
		// Reselecting the active section skips the rebuild and leaves the scroll position as it
		// is.
		if (this.m_InventorySection != mode)
		{
			// The pointer belongs to the old list, so it is hidden before the rebuild, and the new
			// section starts scrolled to the top.
			GUIManager.Instance.m_Pointer.HidePointer(this);
			this.m_InventorySection = mode;
			this.Refresh();
			this.m_ItemsListView.ScrollToBegin();
		}
	}

	private void OnButtonCloseClicked(object data)
	{
		GUIManager.Instance.m_Pointer.HidePointer(this);
		// Panels go back to the pool before Close so they are not left attached to this window.
		this.PushAllPanels();
		Close();
	}

	// ------------------------------------------------------------------------
	// Public methods
	// ------------------------------------------------------------------------

	public void Refresh()
	{
		// Each step appends to the list view in turn, so the order here fixes the on-screen order;
		// changing it also changes the index prefixes in panel names.
		GUIManager.Instance.m_Pointer.RemoveAllPointers();
		this.RemoveAllPanels();
		// Prefixes restart from 000 on every rebuild, e.g. the first service panel is named
		// "000_..." and the next panel "001_...".
		this.m_PanelIndex = 0;
		this.AddServicePanels();
		this.AddCrateItemPanels();
		this.AddBrokenItemPanels();
		this.AddOccupiedItemPanels();
		this.AddRegularItemsPanels();
		this.AddLastItemPanels();
		// Runs after all panel lists are filled, because the search reads m_BrokenItemPanels,
		// m_ItemPanels and m_OccupiedItemPanels.
		this.ProcessHighlightedItem();
		this.RefreshTabs();
	}

	private void RemoveAllPanels()
	{
		// Returns panels and clears the panel lists before clearing the list view itself.
		this.PushAllPanels();
		this.m_ItemsListView.Clear();
	}

	// ------------------------------------------------------------------------
	// Implementation methods
	// ------------------------------------------------------------------------

	private void AddServicePanels()
	{
		// Leading panels per section: Administrator gets the academy panel, Train and Water a
		// buygold panel, Wagon a buysilver panel, and Air none.
		if (this.m_InventorySection == UITransportInventoryWindow.InventorySection.Administrator)
		{
			UIItemPanel uiitemPanel = UIItemPanel.CreatePanel(this.m_ItemsListView.gameObject);
			uiitemPanel.Init(UIItemPanel.UIItemPanelType.academy, this.m_InventorySection);
			this.m_ItemsListView.AddItem(uiitemPanel.gameObject);
			// The academy panel uses a fixed suffix; the other two use the panel type's enum name.
			uiitemPanel.gameObject.name = this.m_PanelIndex.ToString("000") + "_Academy";
			this.m_ServiceItems.Add(uiitemPanel.gameObject);
			this.m_PanelIndex++;
		}
		if (this.m_InventorySection == UITransportInventoryWindow.InventorySection.Train || this.m_InventorySection == UITransportInventoryWindow.InventorySection.Water)
		{
			UIItemPanel uiitemPanel2 = UIItemPanel.CreatePanel(this.m_ItemsListView.gameObject);
			uiitemPanel2.Init(UIItemPanel.UIItemPanelType.buygold, this.m_InventorySection);
			this.m_ItemsListView.AddItem(uiitemPanel2.gameObject);
			uiitemPanel2.gameObject.name = this.m_PanelIndex.ToString("000") + "_" + UIItemPanel.UIItemPanelType.buygold;
			this.m_ServiceItems.Add(uiitemPanel2.gameObject);
			this.m_PanelIndex++;
		}
		if (this.m_InventorySection == UITransportInventoryWindow.InventorySection.Wagon)
		{
			UIItemPanel uiitemPanel3 = UIItemPanel.CreatePanel(this.m_ItemsListView.gameObject);
			uiitemPanel3.Init(UIItemPanel.UIItemPanelType.buysilver, this.m_InventorySection);
			this.m_ItemsListView.AddItem(uiitemPanel3.gameObject);
			uiitemPanel3.gameObject.name = this.m_PanelIndex.ToString("000") + "_" + UIItemPanel.UIItemPanelType.buysilver;
			this.m_ServiceItems.Add(uiitemPanel3.gameObject);
			this.m_PanelIndex++;
		}
	}

	private void AddLastItemPanels()
	{
		// Trailing buysilver panel for Air, Train and Water; Wagon already has one at the top and
		// Administrator gets none.
		if (this.m_InventorySection == UITransportInventoryWindow.InventorySection.Air || this.m_InventorySection == UITransportInventoryWindow.InventorySection.Train || this.m_InventorySection == UITransportInventoryWindow.InventorySection.Water)
		{
			UIItemPanel uiitemPanel = UIItemPanel.CreatePanel(this.m_ItemsListView.gameObject);
			uiitemPanel.Init(UIItemPanel.UIItemPanelType.buysilver, this.m_InventorySection);
			this.m_ItemsListView.AddItem(uiitemPanel.gameObject);
			uiitemPanel.gameObject.name = this.m_PanelIndex.ToString("000") + "_" + UIItemPanel.UIItemPanelType.buysilver;
			this.m_ServiceItems.Add(uiitemPanel.gameObject);
			this.m_PanelIndex++;
		}
	}

	// ------------------------------------------------------------------------
	// Crate panels
	// ------------------------------------------------------------------------

	private void AddCrateItemPanels()
	{
		// Crate panels are built right after the service panels, so they sit above broken,
		// occupied and regular items.
		List<IInventoryItem> crateItemsToDisplay = this.GetCrateItemsToDisplay();
		for (int i = 0; i < crateItemsToDisplay.Count; i++)
		{
			// Lists were emptied by PushAllPanels, so this pulls exactly one pooled panel per
			// crate.
			this.CreateCrateItemPanel();
		}
		for (int j = 0; j < crateItemsToDisplay.Count; j++)
		{
			this.m_ItemsListView.AddItem(this.m_ItemCratePanels[j].gameObject);
			this.m_ItemCratePanels[j].gameObject.SetActive(true);
			// Names combine index, 4-digit sort index and 6-digit item id, e.g. index 3, sort 12,
			// id 345 gives "003_0012000345".
			this.m_ItemCratePanels[j].name = this.m_PanelIndex.ToString("000") + "_" + ((crateItemsToDisplay[j] != null) ? (crateItemsToDisplay[j].Item.m_sortIndex.ToString("D4") + crateItemsToDisplay[j].Item.m_itemId.ToString("D6")) : "CratePanel");
			this.m_ItemCratePanels[j].Init(crateItemsToDisplay[j], false, false, null, false);
			this.m_PanelIndex++;
		}
		// Hides any panels beyond the number of crates, which happens only if the list held more
		// panels than items.
		for (int k = crateItemsToDisplay.Count; k < this.m_ItemCratePanels.Count; k++)
		{
			this.m_ItemCratePanels[k].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Wagon uses ContainsWagon instead of a transport type; Administrator accepts a crate if any
	/// contained item is an AdministratorItem.
	/// </summary>
	private bool CrateMatchesCurrentInventorySection(CrateItem crateItem)
	{
		switch (this.m_InventorySection)
		{
		case InventorySection.Water:
			return crateItem.ContainsTransport(TransportType.Water);
		case InventorySection.Train:
			return crateItem.ContainsTransport(TransportType.Train);
		case InventorySection.Wagon:
			return crateItem.ContainsWagon();
		case InventorySection.Air:
			return crateItem.ContainsTransport(TransportType.Air);
		case InventorySection.Administrator:
			return crateItem.AtLeastOneItemMatchesPredicate((BaseItem i) => i is AdministratorItem);
		default:
			return false;
		}
	}

	private List<IInventoryItem> GetCrateItemsToDisplay()
	{
		List<IInventoryItem> list = new List<IInventoryItem>();
		// Only non-empty, visible inventory slots of crate type are considered.
		List<InventorySlot> slots = new List<InventorySlot>(from item in InventoryManager.Instance.GetSlots()
		where item.Amount > 0 && item.Visible && item.Item.Type == BaseItem.ItemType.Crate
		select item);
		for (int i = 0; i < slots.Count; i++)
		{
			// A crate-type slot whose item is not a CrateItem is skipped rather than shown.
			CrateItem crateItem = slots[i].Item as CrateItem;
			if (crateItem != null)
			{
				if (this.CrateMatchesCurrentInventorySection(crateItem))
				{
					list.Add(slots[i]);
				}
			}
		}
		return list;
	}

	// ------------------------------------------------------------------------
	// Occupied panels
	// ------------------------------------------------------------------------

	private void AddOccupiedItemPanels()
	{
		List<IInventoryItem> occupiedItemsToDisplay = this.GetOccupiedItemsToDisplay();
		// Sorted by sort index, then item id; see CompareInventoryItems.
		occupiedItemsToDisplay.Sort(new Comparison<IInventoryItem>(CompareInventoryItems));
		for (int i = 0; i < occupiedItemsToDisplay.Count; i++)
		{
			this.CreateOccupieItemPanel();
		}
		for (int j = 0; j < occupiedItemsToDisplay.Count; j++)
		{
			this.m_ItemsListView.AddItem(this.m_OccupiedItemPanels[j].gameObject);
			this.m_OccupiedItemPanels[j].gameObject.SetActive(true);
			UIInventoryItem uiinventoryItem = this.m_OccupiedItemPanels[j];
			int panelIndex = this.m_PanelIndex;
			this.m_PanelIndex = panelIndex + 1;
			uiinventoryItem.name = panelIndex.ToString("000") + "_" + ((occupiedItemsToDisplay[j] != null) ? (occupiedItemsToDisplay[j].Item.m_sortIndex.ToString("D4") + occupiedItemsToDisplay[j].Item.m_itemId.ToString("D6")) : "OccupiedPlaceholder");
			this.m_OccupiedItemPanels[j].Init(occupiedItemsToDisplay[j], false, false, null, false);
		}
		for (int k = occupiedItemsToDisplay.Count; k < this.m_OccupiedItemPanels.Count; k++)
		{
			this.m_OccupiedItemPanels[k].gameObject.SetActive(false);
		}
	}

	// ------------------------------------------------------------------------
	// Broken panels
	// ------------------------------------------------------------------------

	private void AddBrokenItemPanels()
	{
		List<IRepairableItem> brokenItemsToDisplay = this.GetBrokenItemsToDisplay();
		// Only the shortfall is created; a negative difference means the loop does not run, and
		// the extra panels are hidden below.
		int num = brokenItemsToDisplay.Count - this.m_BrokenItemPanels.Count;
		for (int i = 0; i < num; i++)
		{
			this.CreateBrokenItemPanel();
		}
		for (int j = 0; j < brokenItemsToDisplay.Count; j++)
		{
			this.m_ItemsListView.AddItem(this.m_BrokenItemPanels[j].gameObject);
			this.m_BrokenItemPanels[j].gameObject.SetActive(true);
			// Broken panel names insert "!" before the sort key, e.g. "004_!0012000345".
			this.m_BrokenItemPanels[j].name = this.m_PanelIndex.ToString("000") + "_" + ((brokenItemsToDisplay[j] != null) ? ("!" + brokenItemsToDisplay[j].Item.m_sortIndex.ToString("D4") + brokenItemsToDisplay[j].Item.m_itemId.ToString("D6")) : "BrokenPlaceholder");
			this.m_BrokenItemPanels[j].Init(brokenItemsToDisplay[j], false, false);
			this.m_PanelIndex++;
		}
		for (int k = brokenItemsToDisplay.Count; k < this.m_BrokenItemPanels.Count; k++)
		{
			this.m_BrokenItemPanels[k].gameObject.SetActive(false);
		}
	}

	// ------------------------------------------------------------------------
	// Regular panels
	// ------------------------------------------------------------------------

	private void AddRegularItemsPanels()
	{
		List<IInventoryItem> regularItemsToDisplay = this.GetRegularItemsToDisplay();
		regularItemsToDisplay.Sort(new Comparison<IInventoryItem>(CompareInventoryItems));
		for (int i = 0; i < regularItemsToDisplay.Count; i++)
		{
			this.CreateItemPanel();
		}
		for (int j = 0; j < regularItemsToDisplay.Count; j++)
		{
			this.m_ItemsListView.AddItem(this.m_ItemPanels[j].gameObject);
			this.m_ItemPanels[j].gameObject.SetActive(true);
			UIInventoryItem uiinventoryItem = this.m_ItemPanels[j];
			int panelIndex = this.m_PanelIndex;
			this.m_PanelIndex = panelIndex + 1;
			uiinventoryItem.name = panelIndex.ToString("000") + "_" + ((regularItemsToDisplay[j] != null) ? (regularItemsToDisplay[j].Item.m_sortIndex.ToString("D4") + regularItemsToDisplay[j].Item.m_itemId.ToString("D6")) : "RegularPlaceholder");
			this.m_ItemPanels[j].Init(regularItemsToDisplay[j], false, false, null, false);
		}
		for (int k = regularItemsToDisplay.Count; k < this.m_ItemPanels.Count; k++)
		{
			this.m_ItemPanels[k].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Orders by m_sortIndex, then by m_itemId; for example (sort 2, id 10) against (sort 2, id 7)
	/// returns 1, so id 7 comes first. Returns 0 only when both match.
	/// </summary>
	private static int CompareInventoryItems(IInventoryItem x, IInventoryItem y)
	{
		if (x.Item.m_sortIndex > y.Item.m_sortIndex)
		{
			return 1;
		}
		if (x.Item.m_sortIndex < y.Item.m_sortIndex)
		{
			return -1;
		}
		if (x.Item.m_itemId > y.Item.m_itemId)
		{
			return 1;
		}
		if (x.Item.m_itemId < y.Item.m_itemId)
		{
			return -1;
		}
		return 0;
	}

	// ------------------------------------------------------------------------
	// Filters
	// ------------------------------------------------------------------------

	private List<IRepairableItem> GetBrokenItemsToDisplay()
	{
		List<IRepairableItem> list = new List<IRepairableItem>();
		// Engines of the matching type that are broken, ordered by item id; Administrator yields
		// an empty list.
		if (this.m_InventorySection == UITransportInventoryWindow.InventorySection.Train)
		{
			list.AddRange((from item in TransportManager.Instance.Engines
				where item.Type == TransportType.Train && item.Broken
				orderby item.ItemData.m_itemId
				select item).Cast<IRepairableItem>());
		}
		if (this.m_InventorySection == UITransportInventoryWindow.InventorySection.Wagon)
		{
			// Broken wagons are grouped through RepairableItemProxy.GroupByItem rather than listed
			// one by one.
			list.AddRange(RepairableItemProxy.GroupByItem((from item in TransportManager.Instance.Wagons
				where item.Broken
				orderby item.ItemData.m_itemId
				select item).Cast<IRepairableItem>()).Cast<IRepairableItem>());
		}
		else if (this.m_InventorySection == UITransportInventoryWindow.InventorySection.Water)
		{
			list.AddRange((from item in TransportManager.Instance.Engines
				where item.Type == TransportType.Water && item.Broken
				orderby item.ItemData.m_itemId
				select item).Cast<IRepairableItem>());
		}
		else if (this.m_InventorySection == UITransportInventoryWindow.InventorySection.Air)
		{
			list.AddRange((from item in TransportManager.Instance.Engines
				where item.Type == TransportType.Air && item.Broken
				orderby item.ItemData.m_itemId
				select item).Cast<IRepairableItem>());
		}
		return list;
	}

	private List<IInventoryItem> GetOccupiedItemsToDisplay()
	{
		List<IInventoryItem> list = new List<IInventoryItem>();
		switch (this.m_InventorySection)
		{
		case InventorySection.Water:
		{
			// Administrator has no case here, so that section shows no occupied panels.
			IEnumerable<TransportEngine> enumerable = from item in TransportManager.Instance.Engines
			where item.Type == TransportType.Water && item.Occupied
			select item;
			list.AddRange(enumerable.Cast<IInventoryItem>());
			break;
		}
		case InventorySection.Train:
		{
			IEnumerable<TransportEngine> enumerable2 = from item in TransportManager.Instance.Engines
			where item.Type == TransportType.Train && item.Occupied
			select item;
			list.AddRange(enumerable2.Cast<IInventoryItem>());
			break;
		}
		case InventorySection.Wagon:
		{
			IEnumerable<TransportWagon> enumerable3 = from item in TransportManager.Instance.Wagons
			where item.Occupied
			select item;
			list.AddRange(enumerable3.Cast<IInventoryItem>());
			break;
		}
		case InventorySection.Air:
		{
			IEnumerable<TransportEngine> enumerable4 = from item in TransportManager.Instance.Engines
			where item.Type == TransportType.Air && item.Occupied
			select item;
			list.AddRange(enumerable4.Cast<IInventoryItem>());
			break;
		}
		}
		return list;
	}

	private List<IInventoryItem> GetRegularItemsToDisplay()
	{
		List<IInventoryItem> list = new List<IInventoryItem>();
		switch (this.m_InventorySection)
		{
		case InventorySection.Water:
		{
			// Regular items exclude hidden, broken and occupied units, so each engine appears in
			// only one of the broken, occupied or regular groups.
			IEnumerable<TransportEngine> enumerable = from item in TransportManager.Instance.Engines
			where item.Type == TransportType.Water && !item.ItemData.m_InventoryHide && !item.Broken && !item.Occupied
			select item;
			list.AddRange(enumerable.Cast<IInventoryItem>());
			break;
		}
		case InventorySection.Train:
		{
			IEnumerable<TransportEngine> enumerable2 = from item in TransportManager.Instance.Engines
			where item.Type == TransportType.Train && !item.ItemData.m_InventoryHide && !item.Broken && !item.Occupied
			select item;
			list.AddRange(enumerable2.Cast<IInventoryItem>());
			break;
		}
		case InventorySection.Wagon:
		{
			// Wagons are grouped through InventoryItemProxy.GroupByItem, so one panel may stand
			// for several matching wagons.
			IEnumerable<InventoryItemProxy> enumerable3 = InventoryItemProxy.GroupByItem(from item in TransportManager.Instance.Wagons
			where !item.ItemData.m_InventoryHide && !item.Broken && !item.Occupied
			select item);
			list.AddRange(enumerable3.Cast<IInventoryItem>());
			break;
		}
		case InventorySection.Air:
		{
			IEnumerable<TransportEngine> enumerable4 = from item in TransportManager.Instance.Engines
			where item.Type == TransportType.Air && !item.ItemData.m_InventoryHide && !item.Broken && !item.Occupied
			select item;
			list.AddRange(enumerable4.Cast<IInventoryItem>());
			break;
		}
		case InventorySection.Administrator:
			list.AddRange(this.GetAdministratorsToDisplay());
			break;
		}
		return list;
	}

	private List<IInventoryItem> GetAdministratorsToDisplay()
	{
		// Slots qualify by item type or by inventory category, as long as they are non-empty and
		// visible.
		List<InventorySlot> list = (from slot in InventoryManager.Instance.GetSlots()
		where slot.Amount > 0 && slot.Visible && (slot.Item.Type == BaseItem.ItemType.Administrator || slot.Item.m_InventoryCategory == ItemInventoryCategory.Administrator)
		select slot).ToList<InventorySlot>();
		// Uses InventorySlot's default comparer; the result is re-sorted by CompareInventoryItems
		// in AddRegularItemsPanels.
		list.Sort();
		List<IInventoryItem> list2 = new List<IInventoryItem>(list.Count);
		foreach (InventorySlot item in list)
		{
			list2.Add(item);
		}
		return list2;
	}

	private void ProcessHighlightedItem()
	{
		// Runs only for a pending highlight, then clears it at the end in every case.
		if (this.m_HighlightedItem != null)
		{
			GUIManager.Instance.m_Pointer.RemoveAllPointers();
			if (this.m_HighlightBroken)
			{
				// A broken item is matched only while it is waiting for repair or being repaired.
				UIRepairableItem uirepairableItem = this.m_BrokenItemPanels.FirstOrDefault((UIRepairableItem panel) => panel.m_RepaiableItem.Item == this.m_HighlightedItem && (panel.m_RepaiableItem.RepairState == RepairState.WaitingForRepair || panel.m_RepaiableItem.RepairState == RepairState.Repairing));
				if (uirepairableItem != null)
				{
					this.m_ItemsListView.ScrollToItem(uirepairableItem.gameObject);
					// The pointer is placed on the panel's highlight position using the list
					// view's display camera.
					GUIManager.Instance.m_Pointer.ShowPointer(uirepairableItem.m_PanelView.m_HighlightPostion, Vector3.zero, this.m_ItemsListView.GetDisplayCamera(), this, 3f);
				}
				else
				{
					// With no matching panel, the list returns to the top.
					this.m_ItemsListView.ScrollToBegin();
				}
			}
			else
			{
				// An unoccupied regular panel is preferred; the occupied panels are searched only
				// if none matches.
				UIInventoryItem uiinventoryItem = this.m_ItemPanels.FirstOrDefault((UIInventoryItem panel) => panel.InventoryItem.Item == this.m_HighlightedItem && !panel.InventoryItem.Occupied);
				if (uiinventoryItem == null)
				{
					uiinventoryItem = this.m_OccupiedItemPanels.FirstOrDefault((UIInventoryItem panel) => panel.InventoryItem.Item == this.m_HighlightedItem);
				}
				if (uiinventoryItem != null)
				{
					this.m_ItemsListView.ScrollToItem(uiinventoryItem.gameObject);
					GUIManager.Instance.m_Pointer.ShowPointer(uiinventoryItem.PanelView.m_HighlightPostion, Vector3.zero, this.m_ItemsListView.GetDisplayCamera(), this, 3f);
				}
				else
				{
					this.m_ItemsListView.ScrollToBegin();
				}
			}
		}
		// Clearing here means later refreshes, such as on focus, do not scroll back to the item.
		this.m_HighlightedItem = null;
	}

	// ------------------------------------------------------------------------
	// UI resfresh methods
	// ------------------------------------------------------------------------

	private void RefreshTabs()
	{
		// Lamp indices follow the enum values: the active section's lamp is green and the rest are
		// off.
		this.ModeLights[1].spriteName = ((this.m_InventorySection != UITransportInventoryWindow.InventorySection.Train) ? "lamp_off" : "lamp_green");
		this.ModeLights[2].spriteName = ((this.m_InventorySection != UITransportInventoryWindow.InventorySection.Wagon) ? "lamp_off" : "lamp_green");
		this.ModeLights[0].spriteName = ((this.m_InventorySection != UITransportInventoryWindow.InventorySection.Water) ? "lamp_off" : "lamp_green");
		this.ModeLights[3].spriteName = ((this.m_InventorySection != UITransportInventoryWindow.InventorySection.Air) ? "lamp_off" : "lamp_green");
		this.ModeLights[4].spriteName = ((this.m_InventorySection != UITransportInventoryWindow.InventorySection.Administrator) ? "lamp_off" : "lamp_green");
	}

	// ------------------------------------------------------------------------
	// Panel creation
	// ------------------------------------------------------------------------

	private void CreateCrateItemPanel()
	{
		// Pooled GameObjects are shared with other windows; the UIInventoryItem component is added
		// here and destroyed again in PushAllPanels.
		GameObject gameObject = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
		// The layer is set to match the list view, so the panel is drawn by the same camera as the
		// list.
		NGUITools.SetLayer(gameObject, this.m_ItemsListView.gameObject.layer);
		UIInventoryItem uiinventoryItem = gameObject.AddComponent<UIInventoryItem>();
		uiinventoryItem.OnItemUse += this.OnItemUse;
		uiinventoryItem.OnRefresh += this.OnRefresh;
		this.m_ItemCratePanels.Add(uiinventoryItem);
	}

	private void CreateOccupieItemPanel()
	{
		GameObject gameObject = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
		NGUITools.SetLayer(gameObject, this.m_ItemsListView.gameObject.layer);
		UIInventoryItem uiinventoryItem = gameObject.AddComponent<UIInventoryItem>();
		uiinventoryItem.OnItemUse += this.OnItemUse;
		uiinventoryItem.OnRefresh += this.OnRefresh;
		this.m_OccupiedItemPanels.Add(uiinventoryItem);
	}

	private void CreateItemPanel()
	{
		GameObject gameObject = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
		NGUITools.SetLayer(gameObject, this.m_ItemsListView.gameObject.layer);
		UIInventoryItem uiinventoryItem = gameObject.AddComponent<UIInventoryItem>();
		uiinventoryItem.OnItemUse += this.OnItemUse;
		uiinventoryItem.OnRefresh += this.OnRefresh;
		this.m_ItemPanels.Add(uiinventoryItem);
	}

	/// <summary>
	/// For a reward, the fly animation starts at the panel's position converted from the list view
	/// camera to the top-layer camera.
	/// </summary>
	private void OnItemUse(UIInventoryItem inventoryItem, ItemPrice recievedItem)
	{
		if (recievedItem != null)
		{
			Vector3 startPosition = Drameren.Tools.ConvertFromOneCameraToAnother(this.m_ItemsListView.ViewCamera, GUIManager.Instance.m_TopLayerCamera, inventoryItem.FlyShieldPosition.position);
			UiUtility.ShowFlyAnimationForItem(startPosition, recievedItem.m_Amount, recievedItem.m_ItemId);
		}
		// The list is rebuilt only when the used item's slot exists and is now empty; a null slot
		// or a remaining amount leaves the panels as they are.
		InventorySlot slot = InventoryManager.Instance.GetSlot(inventoryItem.InventoryItem.Item.m_itemId);
		if (slot != null && slot.Amount <= 0)
		{
			this.Refresh();
		}
	}

	private void OnRefresh(UIInventoryItem inventoryItem)
	{
		this.Refresh();
	}

	private void CreateBrokenItemPanel()
	{
		GameObject gameObject = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
		NGUITools.SetLayer(gameObject, this.m_ItemsListView.gameObject.layer);
		UIRepairableItem uirepairableItem = gameObject.AddComponent<UIRepairableItem>();
		// Both finishing and starting a repair change which group an item belongs to, so each
		// triggers a full rebuild.
		uirepairableItem.OnRepairComplete += delegate(UIRepairableItem obj)
		{
			this.Refresh();
		};
		uirepairableItem.OnStartRepairing += delegate(UIRepairableItem obj)
		{
			this.Refresh();
		};
		this.m_BrokenItemPanels.Add(uirepairableItem);
	}

	// ------------------------------------------------------------------------
	// Service methods
	// ------------------------------------------------------------------------

	private void PushAllPanels()
	{
		// Service panels are disabled, destroyed and removed from the front until the list is
		// empty.
		while (this.m_ServiceItems.Count > 0)
		{
			this.m_ServiceItems[0].SetActive(false);
			UnityEngine.Object.Destroy(this.m_ServiceItems[0]);
			this.m_ServiceItems.RemoveAt(0);
		}
		foreach (UIInventoryItem uiinventoryItem in this.m_ItemPanels)
		{
			// Detached before going back to the pool so the pooled object no longer sits under the
			// list view.
			uiinventoryItem.transform.parent = null;
			WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, uiinventoryItem.gameObject);
			// Only the component is destroyed; the GameObject stays in the pool for the next
			// Create call to add a fresh component.
			UnityEngine.Object.Destroy(uiinventoryItem);
		}
		this.m_ItemPanels.Clear();
		foreach (UIInventoryItem uiinventoryItem2 in this.m_ItemCratePanels)
		{
			uiinventoryItem2.transform.parent = null;
			WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, uiinventoryItem2.gameObject);
			UnityEngine.Object.Destroy(uiinventoryItem2);
		}
		this.m_ItemCratePanels.Clear();
		foreach (UIInventoryItem uiinventoryItem3 in this.m_OccupiedItemPanels)
		{
			uiinventoryItem3.transform.parent = null;
			WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, uiinventoryItem3.gameObject);
			UnityEngine.Object.Destroy(uiinventoryItem3);
		}
		this.m_OccupiedItemPanels.Clear();
		foreach (UIRepairableItem uirepairableItem in this.m_BrokenItemPanels)
		{
			uirepairableItem.transform.parent = null;
			WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, uirepairableItem.gameObject);
			UnityEngine.Object.Destroy(uirepairableItem);
		}
		this.m_BrokenItemPanels.Clear();
	}

	/// <summary>
	/// Fires from TransportManager while the window is open, so engine changes show up in the list.
	/// </summary>
	void OnEngineExchanged()
	{
		this.Refresh();
	}
	

	// ------------------------------------------------------------------------
	// Public methods
	// ------------------------------------------------------------------------

	public void ScrollToPanel(UIInventoryItem panel)
	{
		this.m_ItemsListView.ScrollToItem(panel.gameObject);
	}

	public override object GetContext()
	{
		// Saves only section and scroll; the highlight fields keep their defaults (no item, broken
		// true).
		return new Context
		{
			m_InventorySection = this.m_InventorySection,
			m_ItemListScroll = this.m_ItemsListView.ScrollPosition
		};
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		switch (componentIdentifier)
		{
		case ComponentId.ButtonClose:
			// The event id's string value is sent as a Unity message name to the target component.
			this.m_crossButton.SendMessage(eventIdentifier.GetStringValue());
			return true;
		case ComponentId.ButtonInfo:
		{
			// Info and Upgrade search only regular item panels by item id and return false if none
			// matches.
			UIInventoryItem uiinventoryItem = this.ItemPanels.FirstOrDefault((UIInventoryItem a) => a.InventoryItem.Item.m_itemId == itemId);
			if (uiinventoryItem != null)
			{
				uiinventoryItem.PanelView.m_InfoButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
			}
			return false;
		}
		// Administrator has no tab case here; it falls to the default and returns false.
		case ComponentId.SelectCategoryTrains:
			this.ModeSelectors[1].SendMessage(eventIdentifier.GetStringValue());
			return true;
		case ComponentId.SelectCategoryAir:
			this.ModeSelectors[3].SendMessage(eventIdentifier.GetStringValue());
			return true;
		case ComponentId.SelectCategoryWater:
			this.ModeSelectors[0].SendMessage(eventIdentifier.GetStringValue());
			return true;
		case ComponentId.SelectCategoryWagons:
			this.ModeSelectors[2].SendMessage(eventIdentifier.GetStringValue());
			return true;
		case ComponentId.ButtonUpgrade:
		{
			UIInventoryItem uiinventoryItem2 = this.ItemPanels.FirstOrDefault((UIInventoryItem a) => a.InventoryItem.Item.m_itemId == itemId);
			if (uiinventoryItem2 != null)
			{
				uiinventoryItem2.PanelView.m_MainButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
			}
			return false;
		}
		case ComponentId.ButtonRepair:
		{
			// Repair looks only in broken panels, matching on the repairable item's id.
			UIRepairableItem uirepairableItem = this.m_BrokenItemPanels.FirstOrDefault((UIRepairableItem a) => a.m_RepaiableItem.Item.m_itemId == itemId);
			if (uirepairableItem != null)
			{
				uirepairableItem.m_PanelView.m_MainButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
			}
			return false;
		}
		case ComponentId.ButtonSpeedUp:
			// Returns false, the same result as unsupported components.
			return false;
		default:
			return false;
		}
	}
}
