/*
 * Hosts the research tree screen: a section selector with three tabs, the tree widget, a
 * navigation widget, a research point slot, and find and close buttons. Work is deferred through
 * two pending fields, a set of RefreshFlags and a FocusInfo. Event handlers and the public
 * FocusResearch methods fill these in, and Refresh consumes them from Update once per frame before
 * clearing both. Opening loads all layouts, builds the tabs and, at the end of the frame, runs a
 * full refresh with the focus taken from the ContextData passed in. Refresh selects the section
 * first, then gives the layout whose id equals the section number to both the tree and the
 * navigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LorvoRiaUtils.Enumerations;

using UnityEngine;

public class UIResearchWindow : UIBaseWindow, ITestScriptEntity
{
    /// <summary>
    /// Opening arguments: which section to show and, optionally, which research to centre, with the
    /// pointer shown by default. An item id above 0 takes precedence over the section.
    /// </summary>
    public new class ContextData
    {
        public int m_FocusResearchItemId;
        public UIResearchWindow.WindowSection m_FocusWindowSection;
        public bool m_FocusShowPointerFlag = true;

        public ContextData()
        {
            this.m_FocusWindowSection = WindowSection.Train;
            this.m_FocusResearchItemId = 0;
            this.m_FocusShowPointerFlag = true;
        }
    }

    /// <summary>
    /// All is -1, so every bit is set and any flag test passes.
    /// </summary>
    [Flags]
    public enum RefreshFlags
    {
        None = 0,
        All = -1,
        SectionSelector = 1,
        ResearchTree = 2
    }

    public enum WindowSection 
    {
        Train = 0,
        Water = 1,
        Air = 2
    }

    /// <summary>
    /// A pending focus request. It is cleared at the end of each Refresh, so it applies to one
    /// refresh only.
    /// </summary>
    private class FocusInfo
    {
        public WindowSection m_Section;
        public int m_ResearchItemId;
        public bool m_ShowPointerFlag;

        public FocusInfo(WindowSection section, int researchItemId, bool showPointerFlag)
        {
            m_Section = section;
            m_ResearchItemId = researchItemId;
            m_ShowPointerFlag = showPointerFlag;
        }
    }

    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UISectionSelectorWidget m_SectionSelector;
    [SerializeField]
    private UIResearchTreeWidget m_ResearchTree;
    [SerializeField]
    private UIInventorySlotWidget m_ResearchPoints;
    [SerializeField]
    private UIWindowCaption m_WindowCaption;
    [SerializeField]
    private UIBaseButton m_FindButton;
    [SerializeField]
    private UIResearchWindowNavigation m_Navigation;

    /// <summary>
    /// Accumulated refresh requests, reset to None after every Refresh.
    /// </summary>
    private RefreshFlags m_PendingRefreshFlags;
    private FocusInfo m_PendingFocusInfo;

    public UIBaseButton CloseButton
    {
        get { return m_CloseButton; }
    }

    public UISectionSelectorWidget SectionSelector
    {
        get { return m_SectionSelector; }
    }

    public UIResearchTreeWidget ResearchTree
    {
        get { return m_ResearchTree; }
    }

    public UIInventorySlotWidget ResearchPoints
    {
        get { return m_ResearchPoints; }
    }

    public UIWindowCaption WindowCaption
    {
        get { return m_WindowCaption; }
    }

    public UIBaseButton FindButton
    {
        get { return m_FindButton; }
    }

    public UIResearchWindowNavigation Navigation
    {
        get { return m_Navigation; }
    }

    public ResearchTreeLayout[] ResearchLayouts
    {
        get;
        private set;
    }

    /// <summary>
    /// The selected tab's Id is cast to WindowSection. This works because the tabs are created with
    /// ids 0, 1 and 2, matching Train, Water and Air. With no tab selected, the result is Train.
    /// </summary>
    public WindowSection CurrentSection
    {
        get
        {
            if (SectionSelector.SelectedSection != null)
            {
                return (WindowSection)SectionSelector.SelectedSection.Id;
            }

            return WindowSection.Train;
        }
    }
      
    protected override void OnOpened(object objectContext)
    {
        base.OnOpened(objectContext);

        this.WindowContext = objectContext;
        this.ResearchLayouts = this.LoadResearchLayouts();

        this.WindowCaption.SetText(LocMan.GetStr("research_window_caption"));
        this.ResearchPoints.Data = InventoryManager.Instance.GetSlot(3285);
        
        var sections = new List<UISectionSelectorWidget.Section>()
        {
            new UISectionSelectorWidget.Section(0, LocMan.GetStr("research_window_tab1")),
            new UISectionSelectorWidget.Section(1, LocMan.GetStr("research_window_tab2")),
            new UISectionSelectorWidget.Section(2, LocMan.GetStr("research_window_tab3"))
        };
        this.SectionSelector.DisplaySections(sections, new Vector2(330f, 0f), true);

        this.CloseButton.OnButtonClick += this.OnCloseButtonClicked;
        this.FindButton.OnButtonClick += this.OnFindButtonClicked;
        this.SectionSelector.SelectedSectionChange += this.OnSelectedSectionChanged;

        this.Navigation.ResearchSelect += this.OnNavigatonResearchSelected;

        base.StartCoroutine(OnOpenedCoroutine());
    }

    /// <summary>
    /// Waits for the end of the frame, turns the ContextData into a pending focus and runs a full
    /// Refresh at once instead of waiting for Update. WindowContext is cast with as, so it must be
    /// a ContextData.
    /// </summary>
    private IEnumerator OnOpenedCoroutine()
    {
        yield return new WaitForEndOfFrame();

        var context = this.WindowContext as ContextData;
        this.m_PendingFocusInfo = new FocusInfo(context.m_FocusWindowSection, context.m_FocusResearchItemId, context.m_FocusShowPointerFlag);
        this.m_PendingRefreshFlags = RefreshFlags.All;

        this.Refresh();
    }

    /// <summary>
    /// Returns an empty array when the asset or its layouts are missing, so later FirstOrDefault
    /// lookups yield null instead of failing.
    /// </summary>
    private ResearchTreeLayout[] LoadResearchLayouts()
    {
        var layoutObject = DynamicContentProvider.Load<ResearchTreeLayoutObject>("Prefabs/Data/ResearchTreeLayout");
        if (layoutObject != null && layoutObject.layouts != null)
        {
            return layoutObject.layouts;
        }
        return new ResearchTreeLayout[0];
    }
	
	/// <summary>
	/// Only marks the tree for rebuild; the next Update does the work.
	/// </summary>
	private void OnSelectedSectionChanged(UISectionSelectorWidget sender, UISectionSelectorWidget.Section section)
	{
		this.m_PendingRefreshFlags |= RefreshFlags.ResearchTree;
	}

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        base.Close();
    }

    private void OnFindButtonClicked(UIBaseControl sender)
    {
        GUIManager.Instance.m_Pointer.RemoveAllPointers();

        WindowsManager.Instance.OpenWindow("UILabInfoWindow", null, true, false);
    }

    /// <summary>
    /// Centres the chosen research with an offset of -570 and no pointer; a node at x 1000 moves
    /// the panel to -1570.
    /// </summary>
    private void OnNavigatonResearchSelected(UIResearchWindowNavigation sender, Research research)
    {
        if (research != null)
        {
            this.ResearchTree.FocusResearch(research.Item.m_itemId, false, -570f);
        }
    }

    private void Update()
    {
        this.Refresh();
    }
    /// <summary>
    /// The section selector runs before the tree because RefreshResearchTree reads CurrentSection.
    /// Both pending fields are cleared even when no flag was set, so a focus request without flags
    /// is dropped.
    /// </summary>
    private void Refresh()
    {
        if ((m_PendingRefreshFlags & RefreshFlags.SectionSelector) != RefreshFlags.None)
        {
            this.RefreshSectionSelector();
        }

        if ((m_PendingRefreshFlags & RefreshFlags.ResearchTree) != RefreshFlags.None)
        {
            this.RefreshResearchTree();
        }

        m_PendingRefreshFlags = RefreshFlags.None;
        m_PendingFocusInfo = null;
    }

    /// <summary>
    /// With an item id above 0, chooses the section of the layout that contains that research;
    /// otherwise it uses the requested section, or Train when no focus is pending. For example,
    /// FocusResearch(42, true) ignores its Train section and selects whichever layout contains item
    /// 42.
    /// </summary>
    private void RefreshSectionSelector()
    {
		WindowSection section;

		if (m_PendingFocusInfo != null)
		{
			if (m_PendingFocusInfo.m_ResearchItemId > 0)
			{
				section = this.GetSectionForItem(m_PendingFocusInfo.m_ResearchItemId);
			}
			else
			{
				section = m_PendingFocusInfo.m_Section;
			}
		}
		else
		{
			section = WindowSection.Train;
		}
		
		SectionSelector.SelectSection((int)section);
    }

    /// <summary>
    /// If no layout has the section's id, both widgets receive null and show nothing. Focus is
    /// applied after the data is set, so the tree has its nodes to look up.
    /// </summary>
    private void RefreshResearchTree()
    {
        int layoutId = (int)CurrentSection;
        ResearchTreeLayout data = this.ResearchLayouts.FirstOrDefault(arg => arg.id == layoutId);

        this.ResearchTree.Data = data;
        this.Navigation.Data = data;

        if (this.m_PendingFocusInfo != null && this.m_PendingFocusInfo.m_ResearchItemId > 0)
        {
            this.ResearchTree.FocusResearch(this.m_PendingFocusInfo.m_ResearchItemId, this.m_PendingFocusInfo.m_ShowPointerFlag, 0f);
        }
    }
    
    /// <summary>
    /// Both overloads request a full refresh on the next frame. This one carries no item id, so the
    /// tab and tree update but no research is centred.
    /// </summary>
    public void FocusResearch(WindowSection section)
    {
        m_PendingFocusInfo = new FocusInfo(section, 0, false);
        m_PendingRefreshFlags = RefreshFlags.All;
    }

    /// <summary>
    /// The section passed here is not used, because RefreshSectionSelector takes the section from
    /// the layout that contains the item.
    /// </summary>
    public void FocusResearch(int researchItemId, bool showPointerFlag)
    {
        m_PendingFocusInfo = new FocusInfo(WindowSection.Train, researchItemId, showPointerFlag);
        m_PendingRefreshFlags = RefreshFlags.All;
    }

    /// <summary>
    /// Falls back to Train when no layout contains the item.
    /// </summary>
    private WindowSection GetSectionForItem(int itemId)
    {
        ResearchTreeLayout desiredLayout = ResearchLayouts.FirstOrDefault(arg => arg.ContainsResearch(itemId));
        if (desiredLayout != null)
        {
            return (WindowSection)desiredLayout.id;
        }
        return WindowSection.Train;
    }

    public override GameObject LocateWidget(string tag)
    {
		if (tag == "CLOSE")
		{
			return CloseButton.gameObject;
		}
		return base.LocateWidget(tag);
    }

    /// <summary>
    /// Forwards the event's string value as a Unity SendMessage, either to the close button or to
    /// the main button of the shown node with itemId. Both handled components return true even if
    /// the node widget was not found; any other component returns false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonClose:
                CloseButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            case ComponentId.Research:
                var researchNode = this.ResearchTree.FindResearchWidget(itemId);
                if (researchNode != null)
                {
                    researchNode.MainButton.SendMessage(eventIdentifier.GetStringValue());
                }
                return true;
        }
        return false;
    }
}
