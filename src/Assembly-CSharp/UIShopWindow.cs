/*
 * Runs the shop window. On open it waits until the end of the frame, then reads its Context to
 * pick a section (or the section of a highlighted item), rebuilds the item grid and wires the
 * section checkboxes and buttons; OnClosed unwires them. Refresh is the core path: it gathers the
 * section's items through GetItemsToDisplay, pads them with placeholder slots, pulls pooled
 * UIShopItem panels, instantiates any special prefabs for the section and hands everything to the
 * list view to arrange. Panels go back to the shared pool through PushAllPanels at the start of
 * each refresh and on close. GetContext saves the section and scroll so a later open restores
 * them, and CallEvent and LocateWidget let test scripts drive the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorvoRiaUtils.Enumerations;

using Plugins.Configuration.Shop;

public class UIShopWindow : UIBaseWindow, ITestScriptEntity
{
    private const float m_CameraOffsetWithoutSales = 96;

    [SerializeField] private UIBaseButton m_crossButton;
    [SerializeField] private UIBaseButton m_scrollUp;
    [SerializeField] private UIBaseButton m_scrollDown;
    [SerializeField] private UIBaseButton m_scrollLeft;
    [SerializeField] private UIBaseButton m_scrollRight;
    [SerializeField] private UIListView m_ItemsListView;
    [SerializeField] private GameObject m_SalesGroup;
    [SerializeField] private GameObject m_SalesItemPrefab;
    [SerializeField] private GameObject m_CloseButtonGroup;
    [SerializeField] private UIGrid m_SalesGrid;
    [SerializeField] private List<UIShopSpecialItems> m_SpecialItems;
    
    /// <summary>
    /// Section tabs and their lamps are indexed by the integer value of ShopSection;
    /// OnOpenedCoroutine, SwitchSectionIndicatorLights and GetSectionTab all rely on that mapping.
    /// </summary>
    [SerializeField] private UICheckbox[] ModeSelectors = new UICheckbox[6];
	[SerializeField] private UISprite[] ModeLights = new UISprite[6];

    /// <summary>
    /// Currently shown section; ChangeShopSection only rebuilds when the requested section differs
    /// from this one, and GetContext saves it.
    /// </summary>
    private ShopSection m_ShopSection;
    /// <summary>
    /// Pooled panels in display order, placeholders included; every Refresh rebuilds it from empty.
    /// </summary>
    private List<UIShopItem> m_ItemPanels = new List<UIShopItem>();
    /// <summary>
    /// Instantiated special prefabs; PushAllPanels destroys these rather than returning them to the
    /// pool.
    /// </summary>
    private List<GameObject> m_SpecialItemPanels = new List<GameObject>();
    /// <summary>
    /// Item the window was opened to point at; panels holding this exact instance stay highlighted
    /// until it is bought.
    /// </summary>
    private BaseItem m_HighlightedItem = null;

    /// <summary>
    /// State passed to OnOpened and produced by GetContext. With m_FocusOnHighlightedItem set and a
    /// resolvable m_HighlightedItemId, the item decides the section and the list scrolls to it;
    /// otherwise m_ShopSection and m_ItemListScroll are applied directly.
    /// </summary>
    public sealed class Context
    {
        public ShopSection m_ShopSection = ShopSection.Resources;
        public float m_ItemListScroll = 0;
        public int m_HighlightedItemId = 0;
        public bool m_FocusOnHighlightedItem = false;
        public bool m_ShowFocusPointer = true;
    }

    /// <summary>
    /// Inspector entry listing extra prefabs that are appended after the regular panels whenever
    /// the matching section is shown.
    /// </summary>
    [Serializable]
    public class UIShopSpecialItems
    {
        public ShopSection m_ShopSection;
        public List<GameObject> m_SpecialItemsPrefabs;
    }

    public event Action<UIShopItem> OnBuyButtonClicked;

    public List<UIShopItem> ItemPanels
    {
        get { return m_ItemPanels; }
    }

    public UIListView ItemsListView
    {
        get { return m_ItemsListView; }
    }
    
    public ShopSection Section
    {
        get { return m_ShopSection; }
    }

    public UICheckbox[] m_ModeSelectors
    {
        get { return ModeSelectors; }
    }
    
	protected override void OnOpened(object context)
	{
		// Setup runs in a coroutine so it happens at the end of the frame; the handlers are
		// attached there as well, not here.
		this.StartCoroutine(this.OnOpenedCoroutine());
		this.m_ItemsListView.SetWindow(this);
		StatisticsManager.Instance.ReportScreen("Shop");
	}

	private IEnumerator OnOpenedCoroutine()
	{
		// Everything below runs only after this frame-end wait.
		yield return new WaitForEndOfFrame();
		this.m_WindowCamera.m_disableClear = true;
		UIShopWindow.Context context = this.WindowContext as UIShopWindow.Context;
		// An id of zero or less means no highlight, and m_HighlightedItem then keeps whatever
		// value it already had.
		if (context.m_HighlightedItemId > 0)
		{
			this.m_HighlightedItem = PrefabData<ItemManager>.Instance.GetItem(context.m_HighlightedItemId);
		}
		if (context.m_FocusOnHighlightedItem && this.m_HighlightedItem != null)
		{
			// The highlighted item's type picks the section: crates carry their own section,
			// administrators have a fixed one, and every other type falls back to Resources.
			switch (this.m_HighlightedItem.Type)
			{
			case BaseItem.ItemType.Crate:
			{
				CrateItem crateItem = this.m_HighlightedItem as CrateItem;
				this.m_ShopSection = crateItem.m_ShopSection;
				break;
			}
			case BaseItem.ItemType.Administrator:
				this.m_ShopSection = ShopSection.Administrator;
				break;
			case BaseItem.ItemType.Resource:
			default:
				this.m_ShopSection = ShopSection.Resources;
				break;
			}
			// Refresh must run before FocusOnItem, because FocusOnItem searches the panels that
			// Refresh creates.
			this.Refresh();
			this.FocusOnItem(this.m_HighlightedItem, context.m_ShowFocusPointer);
		}
		else
		{
			this.m_ShopSection = context.m_ShopSection;
			this.Refresh();
			// Scroll is restored only after Refresh has filled and arranged the list.
			this.m_ItemsListView.ScrollPosition = context.m_ItemListScroll;
		}
		// The initial tab is checked before any handler is attached, so this selection does not
		// call ChangeShopSection.
		this.ModeSelectors[(int)this.m_ShopSection].isChecked = true;
		// Four tabs are wired, each by its ShopSection index; OnClosed removes every handler added
		// here.
		this.ModeSelectors[0].onStateChange += this.OnResourcesSectionSelected;
		this.ModeSelectors[6].onStateChange += this.OnAdministratorSectionSelected;
		this.ModeSelectors[5].onStateChange += this.OnDetailsSectionSelected;
		this.ModeSelectors[7].onStateChange += this.OnSpecialSectionSelected;
		this.m_crossButton.OnButtonClick += this.OnButtonCloseClicked;
		this.m_scrollUp.OnButtonClick += this.OnButtonScrollUp;
		this.m_scrollDown.OnButtonClick += this.OnButtonScrollDown;
		this.m_scrollLeft.OnButtonClick += this.OnButtonScrollLeft;
		this.m_scrollRight.OnButtonClick += this.OnButtonScrollRight;
		yield break;
	}

	private void FocusOnItem(BaseItem item, bool showPointer)
	{
		// Clears pointers from any window before a new one may be shown.
		GUIManager.Instance.m_Pointer.RemoveAllPointers();
		// Matches on item id rather than on the instance, and skips placeholder panels whose
		// ItemData is null.
		UIShopItem uishopItem = Enumerable.FirstOrDefault<UIShopItem>(this.m_ItemPanels, (UIShopItem panel) => panel.ItemData != null && panel.ItemData.m_itemId == item.m_itemId);
		if (uishopItem != null)
		{
			this.m_ItemsListView.ScrollToItem(uishopItem.gameObject);
			if (showPointer)
			{
				GUIManager.Instance.m_Pointer.ShowPointer(uishopItem.HighlightPointerAnchor, Vector3.zero, this.m_ItemsListView.GetDisplayCamera(), this, 5f);
			}
		}
		else
		{
			// When the item is not in the current section's list, the list is shown from its start
			// instead.
			this.m_ItemsListView.ScrollToBegin();
		}
	}

	protected override void OnClosed()
	{
		this.ModeSelectors[0].onStateChange -= this.OnResourcesSectionSelected;
		this.ModeSelectors[6].onStateChange -= this.OnAdministratorSectionSelected;
		this.ModeSelectors[5].onStateChange -= this.OnDetailsSectionSelected;
		this.ModeSelectors[7].onStateChange -= this.OnSpecialSectionSelected;
		this.m_crossButton.OnButtonClick -= this.OnButtonCloseClicked;
		this.m_scrollUp.OnButtonClick -= this.OnButtonScrollUp;
		this.m_scrollDown.OnButtonClick -= this.OnButtonScrollDown;
		this.m_scrollLeft.OnButtonClick -= this.OnButtonScrollLeft;
		this.m_scrollRight.OnButtonClick -= this.OnButtonScrollRight;
		// Returns pooled panels and destroys special ones, so none of them outlive the window.
		this.PushAllPanels();
	}

    /// <summary>
    /// Acts only when the state argument is true; a false call leaves the section unchanged.
    /// </summary>
    void OnResourcesSectionSelected(bool change)
    {
        if (change)
        {
            ChangeShopSection(ShopSection.Resources);
        }
    }

    void OnAdministratorSectionSelected(bool change)
    {
        if (change)
        {
            ChangeShopSection(ShopSection.Administrator);
        }
    }

    void OnDetailsSectionSelected(bool change)
    {
       if (change)
        {
			ChangeShopSection(ShopSection.Details);
        }
    }

    void OnSpecialSectionSelected(bool change)
    {
       if (change)
        {
			ChangeShopSection(ShopSection.Special);
        }
    }

    private void OnButtonScrollUp(object data)
    {
        m_ItemsListView.ScrollUp();
    }

    private void OnButtonScrollDown(object data)
    {
        m_ItemsListView.ScrollDown();
    }

    private void OnButtonScrollLeft(object data)
    {

    }

    private void OnButtonScrollRight(object data)
    {
        
    }

    private void ChangeShopSection(ShopSection section)
    {
        // Reselecting the current section does nothing, so scroll and pointer stay as they are.
        if(m_ShopSection != section)
        {
            m_ShopSection = section;
            Refresh();
            // A new section always starts at the top, and any guide pointer owned by this window
            // is hidden.
            m_ItemsListView.ScrollToBegin();
            GUIManager.Instance.m_Pointer.HidePointer(this);
        }
    }

    private void OnButtonCloseClicked(object data)
    {
        GUIManager.Instance.m_Pointer.HidePointer(this);
        Close();
    }

    public void Refresh()
    {
        // Starts from an empty panel list, so every panel below is freshly pulled from the pool.
        PushAllPanels();
        SwitchSectionIndicatorLights();

        List<BaseItem> itemsToDisplay = GetItemsToDisplay(m_ShopSection);

        // Special prefabs count toward the grid size even though they are added separately, after
        // the regular panels.
        int specialAmount = 0;
        if (m_SpecialItems != null)
        {
            UIShopSpecialItems specialItems = m_SpecialItems.FirstOrDefault(x => x.m_ShopSection == m_ShopSection);
            if (specialItems != null)
            {
                specialAmount = specialItems.m_SpecialItemsPrefabs.Count;
            }
        }

        int itemsCount = itemsToDisplay.Count + specialAmount;

        // Pads to at least six slots and, beyond that, to a multiple of three: 4 items give 2
        // placeholders, 7 give ceil(7/3)*3-7 = 2, and 9 give 0.
        int placeholdersCount;
        if (itemsCount < 6)
        {
            placeholdersCount = 6 - itemsCount;
        }
        else
        {
            placeholdersCount = Mathf.CeilToInt(itemsCount / 3f) * 3 - itemsCount;
        }

        for (int i = 0; i < placeholdersCount; i++)
        {
            // Null entries become placeholder panels in Setup.
            itemsToDisplay.Add(null);
        }

        // PushAllPanels has just emptied m_ItemPanels, so this equals the full display count.
        int panels2Create = itemsToDisplay.Count - m_ItemPanels.Count;

        for (int i = 0; i < panels2Create; i++)
        {
            CreateItemPanel();
        }

        for (int i = 0; i < itemsToDisplay.Count; i++)
        {
            m_ItemPanels[i].gameObject.SetActive(true);
            // The name is the sort index padded to four digits followed by the item id padded to
            // six; for example, sort 12 and id 345 give 0012000345. Placeholders are named
            // Placeholder.
            m_ItemPanels[i].name = itemsToDisplay[i] != null ? itemsToDisplay[i].m_sortIndex.ToString("D4") + itemsToDisplay[i].m_itemId.ToString("D6") : "Placeholder";
            m_ItemPanels[i].Setup(itemsToDisplay[i], null, true);
            m_ItemPanels[i].Highlighted = false;
            m_ItemPanels[i].DisableTopCableFix = false;
        }
        for (int i = itemsToDisplay.Count; i < m_ItemPanels.Count; i++)
        {
            m_ItemPanels[i].gameObject.SetActive(false);
            m_ItemPanels[i].Setup(null, null, false);
            m_ItemPanels[i].Highlighted = false;
        }

        // Highlight is applied after the Setup loop, which has reset every panel to not
        // highlighted.
        RefreshPanelsHighlight();
        // The list is cleared and refilled in panel order, with special panels added last.
        m_ItemsListView.Clear();

        for (int i = 0; i < itemsToDisplay.Count; i++)
        {
            m_ItemsListView.AddItem(m_ItemPanels[i].gameObject);
        }

        if (m_SpecialItems != null)
        {
            UIShopSpecialItems specialItems = m_SpecialItems.FirstOrDefault(x => x.m_ShopSection == m_ShopSection);
            if (specialItems != null)
            {
                foreach (GameObject specialPrefab in specialItems.m_SpecialItemsPrefabs)
                {
                    // Special panels are new instances on each refresh; they are parented to the
                    // list view and moved to its layer.
                    GameObject specialPanel = Drameren.Tools.Instantiate(specialPrefab, m_ItemsListView.transform);
                    // In this custom format the 9 is literal and the zeros pad the count, giving
                    // 900000, 900001 and so on.
                    specialPanel.name = m_SpecialItemPanels.Count.ToString("900000");
                    NGUITools.SetLayer(specialPanel, m_ItemsListView.gameObject.layer);

                    m_SpecialItemPanels.Add(specialPanel);
                    m_ItemsListView.AddItem(specialPanel);
                }
            }
        }

        // A single arrange call after all the AddItem calls lays out the whole set.
        m_ItemsListView.ArrangeItems();

        m_CloseButtonGroup.SetActive(true);
    }

    void RefreshPanelsHighlight()
    {
		for (int i = 0; i < this.m_ItemPanels.Count; i++)
        {
            // Compares by reference, so only the same BaseItem instance counts; placeholders are
            // never highlighted.
            m_ItemPanels[i].Highlighted = (m_HighlightedItem != null) && (m_ItemPanels[i].ItemData != null) && (m_HighlightedItem == m_ItemPanels[i].ItemData);
        }
    }

	private void SwitchSectionIndicatorLights()
	{
		// The lamp of the current section turns green and the other wired lamps turn off.
		this.ModeLights[0].spriteName = ((this.m_ShopSection == ShopSection.Resources) ? "lamp_green" : "lamp_off");
		this.ModeLights[6].spriteName = ((this.m_ShopSection == ShopSection.Administrator) ? "lamp_green" : "lamp_off");
		this.ModeLights[5].spriteName = ((this.m_ShopSection == ShopSection.Details) ? "lamp_green" : "lamp_off");
		this.ModeLights[7].spriteName = ((this.m_ShopSection == ShopSection.Special) ? "lamp_green" : "lamp_off");
	}

    /// <summary>
    /// Static, so it can be called without a window. Administrator items are added only for the
    /// Administrator section, crates of the requested section are added in every case, and the
    /// whole list is then sorted with BaseItem's default comparison. Each item must be visible in
    /// both shop and inventory, available and unlocked for the location; crates also must not
    /// contain any locked-location reward.
    /// </summary>
    public static List<BaseItem> GetItemsToDisplay(ShopSection section)
    {
        List<BaseItem> itemsToDisplay = new List<BaseItem>();

        if (section == ShopSection.Administrator) {
            IEnumerable<AdministratorItem> administratorItems = PrefabData<ItemManager>.Instance.GetItems<AdministratorItem>(true).Where(item =>
				!item.m_InventoryHide
				&& !item.m_ShopHide
				&& item.IsAvailable()
				&& item.CheckUnlockLocation(null));
			foreach (AdministratorItem currentItem in administratorItems) {
                itemsToDisplay.Add((BaseItem)currentItem);
            }
        }

        IEnumerable<CrateItem> items = PrefabData<ItemManager>.Instance.GetItems<CrateItem>(true).Where(item =>
            item.m_ShopSection == section
            && !item.m_InventoryHide
			&& !item.m_ShopHide
			&& item.IsAvailable()
            && !item.ContainsAnyLockedLocationReward()
			&& item.CheckUnlockLocation(null));
        foreach (CrateItem currentItem in items)
        {
            itemsToDisplay.Add(currentItem);
        }

        itemsToDisplay.Sort();
        return itemsToDisplay;
    }

    private List<BaseItem> GetSalesToDisplay()
    {
        List<BaseItem> salesToDisplay = new List<BaseItem>();

        return salesToDisplay;
    }

    private void CreateItemPanel()
    {
        // Panels come from the shared pool, are moved to the list view's layer and have AutoUse
        // set.
        var shopItemObj = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.ShopItem);
        NGUITools.SetLayer(shopItemObj, m_ItemsListView.gameObject.layer);
        var shopItem = shopItemObj.GetComponent<UIShopItem>() as UIShopItem;
        shopItem.AutoUse = true;
        // A purchase on the panel is routed to OnItemBuy.
        shopItem.OnItemBuy += OnItemBuy;
        m_ItemPanels.Add(shopItem);
    }
    
    private void PushAllPanels()
    {
        foreach (var currentPanel in m_ItemPanels)
        {
            // Detaching the panel before pushing it keeps the pooled object out of this window's
            // hierarchy.
            currentPanel.transform.parent = null;
            WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.ShopItem, currentPanel.gameObject);
        }

        m_ItemPanels.Clear();

        for (int i = 0; i < m_SpecialItemPanels.Count; i++)
        {
            Destroy(m_SpecialItemPanels[i]);
        }

        m_SpecialItemPanels.Clear();
    }

    private void OnItemBuy(UIShopItem shopItem, ItemPrice recivedItem)
    {
        CrateItem item = shopItem.ItemData as CrateItem;
        // Non-crate items always get the fly animation; crates get it only when they do not open a
        // collect window.
        bool showCollectWindow = item != null && item.m_ShowCollectWindow;

        if (showCollectWindow == false)
        {
            // The start point is the buy button's position converted from the list camera to the
            // top layer camera.
            Vector3 start = Drameren.Tools.ConvertFromOneCameraToAnother(m_ItemsListView.ViewCamera, GUIManager.Instance.m_TopLayerCamera, shopItem.BuyButton.transform.position);
            UiUtility.ShowFlyAnimationForItem(start, 1, shopItem.ItemData.m_itemId);
        }

        // Buying the highlighted item ends the guidance: the pointer is hidden and the highlight
        // is cleared on every panel.
        if ((m_HighlightedItem != null) && (shopItem.ItemData == m_HighlightedItem))
        {
            GUIManager.Instance.m_Pointer.HidePointer(this);
            m_HighlightedItem = null;
            RefreshPanelsHighlight();
        }
    }
    
    public override object GetContext()
    {
        // Focus fields are cleared so a restored window reopens on the saved section and scroll
        // instead of jumping to an item.
        UIShopWindow.Context result = new UIShopWindow.Context();
        result.m_FocusOnHighlightedItem = false;
        result.m_HighlightedItemId = 0;
        result.m_ShopSection = this.m_ShopSection;
        result.m_ItemListScroll = this.m_ItemsListView.ScrollPosition;
        return result;
    }

    public GameObject GetSectionTab(ShopSection section)
    {
        // The tab index is the enum value; the method returns null for a missing array, an
        // out-of-range value or an unassigned slot.
        int index = (int)section;
        if ((ModeSelectors != null) && (index >= 0) && (index < ModeSelectors.Length) && (ModeSelectors[index] != null))
        {
            return ModeSelectors[index].gameObject;
        }
        else
        {
            return null;
        }
    }

    public void ShowSelectionGuide(ShopSection section)
    {
        GameObject tab = GetSectionTab(section);
        if (tab == null)
        {
            return;
        }
        GUIManager.Instance.m_Pointer.ShowPointer(tab.transform, Vector3.zero, WindowCamera, this, 5f);
    }

    #region ITestScriptEntity implementation

    /// <summary>
    /// Test-script hook that forwards the event name as a Unity message to the matching control and
    /// returns true once it has been sent. For ShopBuy in Details and Resources the panel is found
    /// by its crate's first reward item id; in other sections it is found by the item's own id.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.SelectCategoryCrate:
                ModeSelectors[5].SendMessage(eventIdentifier.GetStringValue());   // 5 - Details
                return true;
            
            case ComponentId.SelectCategorySpecial:
                ModeSelectors[0].SendMessage(eventIdentifier.GetStringValue());   // 0 - Resources
                return true;

            case ComponentId.ShopBuy:
                UIShopItem item;
                if (m_ShopSection == ShopSection.Details || m_ShopSection == ShopSection.Resources)
                {
                    item = m_ItemPanels
                        .Where(a => a.ItemData != null)
                        .First(a => (a.ItemData as CrateItem).m_rewardItems.First().m_ItemId == itemId);
                }
                else
                {
                    item = m_ItemPanels
                        .Where(a => a.ItemData != null)
                        .FirstOrDefault(a => a.ItemData.m_itemId == itemId);
                }
                // A miss is logged and reported as false.
                if (item != null)
                {
                    item.BuyButton.SendMessage(eventIdentifier.GetStringValue());
                    return true;
                }
                else
                {
                    Debug.LogError(string.Format("UIShopItem not found itemId:{0}", itemId));
                    return false;
                }

            case ComponentId.ButtonClose:
                m_crossButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
        }

        return false;
    }

    public override UnityEngine.GameObject LocateWidget(string tag)
    {
        // The CLOSE tag maps to the cross button; every other tag goes to the base lookup.
        if (tag == "CLOSE") {
           return m_crossButton.gameObject;
        }
        return base.LocateWidget(tag);
    }

    #endregion
}
