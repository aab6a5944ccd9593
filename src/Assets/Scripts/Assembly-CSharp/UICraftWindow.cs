/*
 * Drives the craft window: on open it builds five section tabs, and one frame later it turns the
 * ContextData it was opened with into a pending focus request. Each change is stored as pending
 * RefreshFlag bits plus an optional FocusInfo. Refresh applies the section tab first and the item
 * list second, then clears both. It is called from Update every frame and once from the open
 * coroutine. FocusSection, FocusItem and the test-script hooks only set this pending state, so
 * they take effect on the next Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;

public class UICraftWindow : UIBaseWindow, ITestScriptEntity
{
    /// <summary>
    /// Bits saying which parts Refresh must rebuild; they are ORed together between frames and
    /// reset to None after each Refresh.
    /// </summary>
    [System.Flags]
    enum RefreshFlag
    {
        None = 0,
        /// <summary>
        /// Every bit set, so a refresh with All also covers any flag added later.
        /// </summary>
        All = ~0,
        SectionSelector = 1 << 0,
        ItemSelector = 1 << 1
    }

    /// <summary>
    /// Values are used directly as the section selector's Section ids; CurrentSection casts an id
    /// back to this enum.
    /// </summary>
    public enum WindowSection
    {
        Recipe = 1, // = Section.Id
        Train = 2,
        Wagon = 3,
        Water = 4,
        Air = 5
    }

    // The data structure, which communicates with other UI system parts
    public class ContextData : WindowContext
    {
        /// <summary>
        /// Zero or a negative id means no item focus, so the window selects m_FocusWindowSection
        /// instead.
        /// </summary>
        public int m_FocusItemId;
        public WindowSection m_FocusWindowSection = WindowSection.Train;
        public UICraftWindowItemSelector.FocusType m_FocusType = UICraftWindowItemSelector.FocusType.Craft;

        public override bool IsValid()
        {
            return true;
        }
    }

    /// <summary>
    /// One focus request, consumed by the next Refresh and then discarded.
    /// </summary>
    class FocusInfo
    {
        public WindowSection m_Section;
        public int m_ItemId;
        public UICraftWindowItemSelector.FocusType m_FocusType;

        public FocusInfo(WindowSection section, int itemId, UICraftWindowItemSelector.FocusType focusType)
        {
            m_Section = section;
            m_ItemId = itemId;
            m_FocusType = focusType;
        }
    }

    #region Inspector exposed params and getters

    [SerializeField]
    UISectionSelectorWidget m_SectionSelector;

    [SerializeField]
    UIWindowCaption m_WindowCaption;

    [SerializeField]
    UIBaseButton m_CloseButton;

    [SerializeField]
    UIBaseButton m_ScrollUpButton;

    [SerializeField]
    UIBaseButton m_ScrollDownButton;

    [SerializeField]
    UICraftWindowItemSelector m_ItemSelector;

    public UISectionSelectorWidget SectionSelector { get { return m_SectionSelector; } }
    public UIWindowCaption WindowCaption { get { return m_WindowCaption; } }
    public UIBaseButton CloseButton { get { return m_CloseButton; } }
    public UIBaseButton ScrollUpButton { get { return m_ScrollUpButton; } }
    public UIBaseButton ScrollDownButton { get { return m_ScrollDownButton; } }
    public UICraftWindowItemSelector ItemSelector { get { return m_ItemSelector; } }

    #endregion

    public WindowSection CurrentSection
    {
        // Falls back to Train while no tab is selected, for example before the section selector
        // has been filled.
        get { return SectionSelector.SelectedSection != null ? (WindowSection)SectionSelector.SelectedSection.Id : WindowSection.Train; }
    }

    /// <summary>
    /// Consumed and cleared by Refresh; event handlers only add bits here.
    /// </summary>
    RefreshFlag m_PendingRefreshFlags;
    /// <summary>
    /// Null means no focus request is pending, and the item list is then shown without scrolling to
    /// an entry.
    /// </summary>
    FocusInfo m_PendingFocusInfo;

    #region Window events handling

    protected override void OnOpened(object contextObject)
    {
    	base.OnOpened(contextObject);
        WindowContext = contextObject;
        WindowCaption.text = LocMan.GetStr("craft_window_caption");


        // Setup sections
		var sections = new List<UISectionSelectorWidget.Section>
		{
			new UISectionSelectorWidget.Section((int) WindowSection.Train, LocMan.GetStr("button_trains")),
			new UISectionSelectorWidget.Section((int) WindowSection.Wagon, LocMan.GetStr("button_wagons")),
			new UISectionSelectorWidget.Section((int) WindowSection.Water, LocMan.GetStr("button_water")),
			new UISectionSelectorWidget.Section((int) WindowSection.Air, LocMan.GetStr("button_air")),
			new UISectionSelectorWidget.Section((int) WindowSection.Recipe, LocMan.GetStr("button_components"))
		};

        // Tabs appear in the list's order, so Recipe (id 1) is shown last even though its id is
        // lowest.
        SectionSelector.DisplaySections(sections, new Vector2(0f, -115f), false);

        // Subscribe events
        SectionSelector.SelectedSectionChange += OnSelectedWindowSectionChanged;
        CloseButton.OnButtonClick += OnCloseButtonClicked;
        ScrollUpButton.OnButtonClick += OnScrollUpButtonClicked;
        ScrollDownButton.OnButtonClick += OnScrollDownButtonClicked;

        //  Disable new transport window request during the window opening
        //  The issue is causing window's to lay on top of each other and remove some window's events from being triggered
        TransportManager.Instance.NewTransportWindowDelayEnabled.Activate();

	    // Focus handling is deferred to the coroutine, so it runs after the end of the opening
	    // frame.
	    StartCoroutine(OnOpenedCoroutine());
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        var transportManager = TransportManager.Instance;
        // Checked for null before deactivating, unlike in OnOpened.
        if (transportManager != null)
        {
            transportManager.NewTransportWindowDelayEnabled.Deactivate();
        }
    }

	IEnumerator OnOpenedCoroutine()
	{
        yield return new WaitForEndOfFrame();

        // WindowContext must be a ContextData here, because its fields are read without a check.
        ContextData context = WindowContext as ContextData;
        m_PendingFocusInfo = new FocusInfo(context.m_FocusWindowSection, context.m_FocusItemId, context.m_FocusType);
        m_PendingRefreshFlags = RefreshFlag.All;
        Refresh();
	}

    #endregion

    #region UI Events

    void OnScrollDownButtonClicked(UIBaseControl sender)
    {
        ItemSelector.ScrollDown();
    }

    void OnScrollUpButtonClicked(UIBaseControl sender)
    {
        ItemSelector.ScrollUp();
    }

    void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }

    void OnSelectedWindowSectionChanged(UISectionSelectorWidget sender, UISectionSelectorWidget.Section section)
    {
        // Only the item list is rebuilt, and with no focus info, so a tab change made by the user
        // shows the section's items without scrolling to one.
        m_PendingRefreshFlags |= RefreshFlag.ItemSelector;
    }

    #endregion

    void Update()
    {
        // Cheap when nothing is pending, because both flag checks fail and only the two fields are
        // reset.
        Refresh();
    }

    void Refresh()
    {
        if ((m_PendingRefreshFlags & RefreshFlag.SectionSelector) != 0)
        {
            RefreshSectionSelector();
        }
        // Runs after the section step, so the item list is built for the section that was just
        // selected through CurrentSection.
        if ((m_PendingRefreshFlags & RefreshFlag.ItemSelector) != 0)
        {
            RefreshItemSelector();
        }

        m_PendingRefreshFlags = RefreshFlag.None;
        // Clearing here makes a focus request apply only once, and later section changes do not
        // scroll back to the same item.
        m_PendingFocusInfo = null;
    }

    void RefreshSectionSelector()
    {
        WindowSection selectedSection = WindowSection.Train;
        if (m_PendingFocusInfo != null)
        {
            // An item id takes priority over the requested section: FocusItem(42, Craft) selects
            // whatever section GetSectionForItemId returns for item 42.
            if (m_PendingFocusInfo.m_ItemId > 0)
            {
                selectedSection = GetSectionForItemId(m_PendingFocusInfo.m_ItemId);
            }
            else
            {
                selectedSection = m_PendingFocusInfo.m_Section;
            }
        }
        SectionSelector.SelectSection((int) selectedSection);
    }

    void RefreshItemSelector()
    {
        ItemSelector.DisplayItems(CraftWindowDataSource.GetItems(CurrentSection));
        // The item is looked up again through ItemManager, and the list widget is matched by
        // reference against that same object.
        if (m_PendingFocusInfo != null && m_PendingFocusInfo.m_ItemId > 0)
        {
            BaseItem item = PrefabData<ItemManager>.Instance.GetItem(m_PendingFocusInfo.m_ItemId);
            if (item != null)
            {                
                // The window's vertical scale is passed on so that the scroll offset matches the
                // scaled layout.
                ItemSelector.FocusItem(item, m_PendingFocusInfo.m_FocusType, transform.localScale.y);
            }
        }
    }

    /// <summary>
    /// Select specified section but don't focus any item
    /// </summary>
    public void FocusSection(WindowSection section)
    {
        m_PendingFocusInfo = new FocusInfo(section, 0, UICraftWindowItemSelector.FocusType.None);
        m_PendingRefreshFlags = RefreshFlag.All;
    }

    /// <summary>
    /// Select specified item in the proper section
    /// </summary>
    public void FocusItem(int focusItemId, UICraftWindowItemSelector.FocusType focusType)
    {
        // The Train section is used only if focusItemId is not positive, because
        // RefreshSectionSelector derives the section from any positive id.
        m_PendingFocusInfo = new FocusInfo(WindowSection.Train, focusItemId, focusType);
        m_PendingRefreshFlags = RefreshFlag.All;
    }

	public void HiglightItem(int focusItemId)
	{
		FocusItem(focusItemId, UICraftWindowItemSelector.FocusType.Craft);
	}

    public WindowSection GetSectionForItemId(int itemId)
    {
        BaseItem item = PrefabData<ItemManager>.Instance.GetItem(itemId);

        WindowSection section;

        // A null or unknown item fails every type check and lands in the final Train branch.
        if (item is RecipeItem || item is RecipeIngredientItem)
        {
            section = WindowSection.Recipe;
        }
        else if (item is TransportItem)
        {
            TransportItem tItem = item as TransportItem;
            if (tItem.m_transportType == TransportType.Train)
            {
                section = WindowSection.Train;
            }
            else if (tItem.m_transportType == TransportType.Water)
            {
                section = WindowSection.Water;
            }
            else if (tItem.m_transportType == TransportType.Air)
            {
                section = WindowSection.Air;
            }
            else
            {
                section = WindowSection.Train;
            }
        }
        else if (item is WagonItem)
        {
            section = WindowSection.Wagon;
        }
        else
        {
            //fail safe
            section = WindowSection.Train;
        }
        return section;
    }

    #region ITestScriptEntity implementation

    /// <summary>
    /// Handles UI events sent by the test script and returns true only for the component ids it
    /// knows. Section picks go through FocusSection, so they apply on the next Update.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonClose:
                m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            case ComponentId.SelectCategoryAir:
                FocusSection(WindowSection.Air);
                return true;
            case ComponentId.SelectCategoryTrains:
                FocusSection(WindowSection.Train);
                return true;
            case ComponentId.SelectCategoryWagons:
                FocusSection(WindowSection.Wagon);
                return true;
            case ComponentId.SelectCategoryWater:
                FocusSection(WindowSection.Water);
                return true;
            case ComponentId.ShopBuy:
                // The widget is matched on the item id held by its Data, which is assumed to be a
                // BaseItem.
                var widget = ItemSelector.Widgets.FirstOrDefault(w => (w.Data as BaseItem).m_itemId == itemId);
                widget.ActionButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
        }
        return false;
    }

    public override GameObject LocateWidget(string tag)
    {
        if (tag == "CLOSE")
        {
            return CloseButton.gameObject;
        }
        if (tag == "TRAIN_SECTION")
        {
            int sectionId = (int) WindowSection.Train;
            var sectionButton = SectionSelector.SectionButtons.FirstOrDefault(arg => (arg.SectionId == sectionId));
            if (sectionButton != null)
            {
                return sectionButton.gameObject;
            }
        }
        // Any other tag, or a Train tab that cannot be found, is passed to the base window's
        // lookup.
        return base.LocateWidget(tag);
    }
    #endregion
}
