/*
 * Shows one of four kinds of object (a running engine, an engine item, a running wagon or a wagon
 * item) and hands it to a shared set of child widgets; widgets that do not apply to that kind get
 * null data. OnOpened binds the data, builds the section tabs for that kind, subscribes to widget
 * events and queues a full refresh with an optional focus target. The event handlers and the
 * public Focus methods only set pending refresh flags and focus info. Refresh runs once from
 * OnOpened and then every frame from Update. It applies the flagged parts in the order selector,
 * stats, content, and then clears both the flags and the focus. LocateWidget maps the tag strings
 * to child objects so other code can point at them.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;


/// <summary>
/// A window displaying engine's and wagons's info, upgrades, wagon computation and other.
/// Represented by UIEngineWindow prefab.
/// </summary>
public class UIEngineWindow : UIBaseWindow, ITestScriptEntity
{
  #region Nested types

  /// <summary>
  /// Arguments read by OnOpened. IsValid accepts only the four data types that InitializeWidgets
  /// handles. An m_EngineModificationIdToGuideTo above zero starts the install guide, but only if
  /// the Modifications section ends up selected.
  /// </summary>
  public class ContextData : WindowContext
  {
    public object m_Data;
    public WindowSection m_FocusWindowSection;
    public int m_EngineModificationIdToGuideTo;

    public override bool IsValid()
    {
      return m_Data is TransportEngine ||
             m_Data is TransportWagon ||
             m_Data is TransportItem ||
             m_Data is WagonItem;
    }
  }

  /// <summary>
  /// Values are cast to int and used as section ids in the selector, and CurrentSection casts the
  /// selected id back, so these values must match the ids given in InitializeSectionSelector.
  /// GetDefaultSection returns None when no case matches.
  /// </summary>
  public enum WindowSection
  {
    None,
    Modifications,
    Wagons,
    Dismantle,
    Resources,
    Repair
  }

  /// <summary>
  /// Bits are ORed into m_PendingRefreshFlags. All is -1, so every bit is set, including any bit
  /// added later.
  /// </summary>
  [Flags]
  private enum RefreshFlags
  {
    None = 0,
    All = -1,
    SectionSelector = 1,
    TransportStats = 1 << 1,
    Content = 1 << 2
  }

  /// <summary>
  /// A focus request consumed by the next Refresh and then dropped. A modification id of zero means
  /// no install guide.
  /// </summary>
  private class FocusInfo
  {
    public WindowSection m_Section;
    public int m_ModificationItemIdToGuideTo;

    public FocusInfo(WindowSection section, int modificationItemIdToGuideTo = 0)
    {
      m_Section = section;
      m_ModificationItemIdToGuideTo = modificationItemIdToGuideTo;
    }
  }

  #endregion

  #region Widget tags

  /// <summary>
  /// Tags resolved by LocateWidget; any other tag falls through to the base window.
  /// </summary>
  public const String WIDGET_AUTOHEAL = "AUTOHEAL";
  public const String WIDGET_MAX_UPGRADE_REWARD = "MAX_UPGRADE_REWARD";
  public const String WIDGET_REPAIR_SECTION_CONTENT = "REPAIR_SECTION_CONTENT";
  public const String WIDGET_FIRST_NOT_INSTALLED_UPGRADE = "FIRST_NOT_INSTALLED_UPGRADE";
  public const String WIDGET_DISMANTLE_SECTION = "DISMANTLE_SECTION";
  public const String WIDGET_DISMANTLE_REWARD = "DISMANTLE_REWARD";
  public const String WIDGET_RESEARCH_BUTTON =  "RESEARCH_BUTTON";
  public const String WIDGET_INSTALL_BUTTON = "INSTALL_BUTTON";
  public const String WIDGET_INSTALL_PRICE = "INSTALL_PRICE";
  public const String WIDGET_STATS = "STATS";
  public const String WIDGET_CLOSE = "CLOSE";

  #endregion

  #region Inspector properties

  [SerializeField] private UIWindowCaption m_WindowCaption;
  [SerializeField] private UIBaseButton m_CloseButton;
  [SerializeField] private UIEngineWindowEngineInfo m_EngineInfo;
  [SerializeField] private UISectionSelectorWidget m_SectionSelector;
  [SerializeField] private UIEngineWindowEngineStats m_EngineStats;
  [SerializeField] private UIEngineWindowModificationContent m_ModificationSectionContent;
  [SerializeField] private UIEngineWindowDismantleContent m_DismantleSectionContent;
  [SerializeField] private UIEngineWindowWagonsContent m_WagonsSectionContent;
  [SerializeField] private UIEngineWindowResourcesContent m_ResourcesSectionContent;
  [SerializeField] private UIEngineWindowRepairContent m_RepairSectionContent;
  [SerializeField] private UIBaseButton m_ContentLockButton;
  [SerializeField] private UIEngineWindowDurability m_Durability;
  [SerializeField] private UIEngineWindowAutoheal m_Autoheal;
  [SerializeField] private UIEngineWindowUpgradeReward m_UpgradeReward;

  #endregion

  #region Private members

  /// <summary>
  /// Parts to rebuild on the next Refresh. It is reset to None at the end of each Refresh, so
  /// frames with no changes rebuild nothing.
  /// </summary>
  private RefreshFlags m_PendingRefreshFlags;
  /// <summary>
  /// Read only by the Refresh that follows and then set to null, so a focus request takes effect
  /// once.
  /// </summary>
  private FocusInfo m_PendingFocusInfo;

  #endregion
  
  #region Public members

  public UIWindowCaption WindowCaption
  {
    get { return m_WindowCaption; }
  }

  public UIBaseButton CloseButton
  {
    get { return m_CloseButton; }
  }

  public UIEngineWindowEngineInfo EngineInfo
  {
    get { return m_EngineInfo; }
  }

  public UISectionSelectorWidget SectionSelector
  {
    get { return m_SectionSelector; }
  }

  public UIEngineWindowEngineStats EngineStats
  {
    get { return m_EngineStats; }
  }

  public UIEngineWindowModificationContent ModificationSectionContent
  {
    get { return m_ModificationSectionContent; }
  }

  public UIEngineWindowDismantleContent DismantleSectionContent
  {
    get { return m_DismantleSectionContent; }
  }

  public UIEngineWindowWagonsContent WagonsSectionContent
  {
    get { return m_WagonsSectionContent; }
  }

  public UIEngineWindowResourcesContent ResourcesSectionContent
  {
    get { return m_ResourcesSectionContent; }
  }

  public UIEngineWindowRepairContent RepairSectionContent
  {
    get { return m_RepairSectionContent; }
  }

  public UIBaseButton ContentLockButton
  {
    get { return m_ContentLockButton; }
  }

  public UIEngineWindowDurability Durability
  {
    get { return m_Durability; }
  }

  public UIEngineWindowAutoheal Autoheal
  {
    get { return m_Autoheal; }
  }

  public UIEngineWindowUpgradeReward UpgradeReward
  {
    get { return m_UpgradeReward; }
  }

  public object Data { get; private set; }

  /// <summary>
  /// With no selection yet, this reports the default section for the data type, so stats and
  /// content agree with what RefreshSectionSelector would pick.
  /// </summary>
  public WindowSection CurrentSection
  {
    get
    {
      if (SectionSelector.SelectedSection != null)
      {
        return (WindowSection) SectionSelector.SelectedSection.Id;
      }

      return GetDefaultSection();
    }
  }

  /// <summary> Opens window using specified data from context. </summary>
  protected override void OnOpened(object objectContext)
  {
    base.OnOpened(objectContext);

    // args is used without a null check, so objectContext must be a ContextData.
    ContextData args = objectContext as ContextData;

    Data = args.m_Data;
    
    // Must run before Refresh, because it fills the tab list that RefreshSectionSelector selects
    // from.
    InitializeWidgets();
    
    // Initialize events
    CloseButton.OnButtonClick += OnCloseButtonClicked;
    
    // These handlers only set pending flags; the actual work happens in the next Refresh.
    SectionSelector.SelectedSectionChange += OnSelectedSectionChanged;
    DismantleSectionContent.ObjectDismantle += OnObjectDismantled;

    ModificationSectionContent.Selector.SelectedModificationItemChange += OnSelectedUpgradeChanged;

    // Queue the requested focus and every refresh bit, so the immediate Refresh selects the
    // requested section (or the default), then rebuilds stats and content.
    m_PendingFocusInfo = new FocusInfo(args.m_FocusWindowSection, args.m_EngineModificationIdToGuideTo);
    m_PendingRefreshFlags = RefreshFlags.All;
    
    // Refresh immediately
    Refresh();
  }
  
  /// <summary>
  /// Sets the caption from the item's name key and binds each widget. Null data disables a widget
  /// for that kind: wagons get no modifications or wagons content, only a running engine gets
  /// autoheal and upgrade reward, and repair content is bound only for a running engine or wagon.
  /// </summary>
  private void InitializeWidgets()
  {
    if (Data is TransportEngine)
    {
      TransportEngine engine = Data as TransportEngine;
      
      WindowCaption.text = LocMan.GetStr(engine.ItemData.m_itemNameKey);
      
      EngineInfo.Data = engine;
      EngineStats.Data = engine;
      ModificationSectionContent.Data = engine;
      DismantleSectionContent.Data = engine;
      // Wagons and resources content take the engine's item data rather than the running engine
      // itself.
      WagonsSectionContent.Data = engine.ItemData;
      ResourcesSectionContent.Data = engine.ItemData;
      RepairSectionContent.Data = engine;
      Durability.Data = engine;
      Autoheal.Data = engine;
      UpgradeReward.Data = engine;
    }
    else if (Data is TransportItem)
    {
      TransportItem item = Data as TransportItem;
      
      WindowCaption.text = LocMan.GetStr(item.m_itemNameKey);
      
      EngineInfo.Data = item;
      EngineStats.Data = item;
      ModificationSectionContent.Data = item;
      DismantleSectionContent.Data = item;
      WagonsSectionContent.Data = item;
      ResourcesSectionContent.Data = item;
      // An engine item has no repair, autoheal or upgrade reward state, so those widgets get null.
      RepairSectionContent.Data = null;
      Durability.Data = item;
      Autoheal.Data = null;
      UpgradeReward.Data = null;
    }
    else if (Data is TransportWagon)
    {
      TransportWagon wagon = Data as TransportWagon;
      
      WindowCaption.text = LocMan.GetStr(wagon.ItemData.m_itemNameKey);
      
      EngineInfo.Data = wagon;
      EngineStats.Data = wagon;
      ModificationSectionContent.Data = null;
      DismantleSectionContent.Data = wagon;
      WagonsSectionContent.Data = null;
      ResourcesSectionContent.Data = wagon.ItemData;
      RepairSectionContent.Data = wagon;
      Durability.Data = wagon;
      Autoheal.Data = null;
      UpgradeReward.Data = null;
    }
    else if (Data is WagonItem)
    {
      WagonItem item = Data as WagonItem;
      
      WindowCaption.text = LocMan.GetStr(item.m_itemNameKey);
      
      EngineInfo.Data = item;
      EngineStats.Data = item;
      ModificationSectionContent.Data = null;
      DismantleSectionContent.Data = item;
      WagonsSectionContent.Data = null;
      ResourcesSectionContent.Data = item;
      RepairSectionContent.Data = null;
      Durability.Data = item;
      Autoheal.Data = null;
      UpgradeReward.Data = null;
    }

    InitializeSectionSelector();
  }

  /// <summary>
  /// Builds the tab list from the data kind. Train: upgrades (if it has modification ids), wagons,
  /// dismantle. Water and air: upgrades (if any), resources, dismantle. A damageable running engine
  /// also gets a reliability tab. Wagons get resources and dismantle. For example, a train engine
  /// item with no modification ids gets Wagons and Dismantle; its default section, Wagons, is in
  /// the list.
  /// </summary>
  private void InitializeSectionSelector()
  {
    var upgradesSection = new UISectionSelectorWidget.Section(
      (int) WindowSection.Modifications,
      LocMan.GetStr("transinfo_win_tab_upgrades"));
    var wagonsSection = new UISectionSelectorWidget.Section(
      (int) WindowSection.Wagons,
      LocMan.GetStr("transinfo_win_tab_wagons"));
    var dismantleSection = new UISectionSelectorWidget.Section(
      (int) WindowSection.Dismantle,
      LocMan.GetStr("transinfo_win_tab_dismantle"));
    var resourcesSection = new UISectionSelectorWidget.Section(
      (int) WindowSection.Resources,
      LocMan.GetStr("transinfo_win_tab_resources"));
    var reliabilitySection = new UISectionSelectorWidget.Section(
      (int) WindowSection.Repair,
      LocMan.GetStr("transinfo_win_tab_reliability"));

    var sectionSelectorGrid = new Vector2(300, 0);

    var sections = new List<UISectionSelectorWidget.Section>();
    
    if (Data is TransportEngine || Data is TransportItem)
    {
      TransportItem transportItem = 
        Data is TransportEngine ? (Data as TransportEngine).ItemData : (Data as TransportItem);

      TransportType transportType = transportItem.m_transportType;
      
      if (transportType == TransportType.Train)
      {
        if (transportItem.m_ModificationItemIds.Length > 0)
        {
          sections.Add(upgradesSection);
        }

        sections.Add(wagonsSection);
        sections.Add(dismantleSection);
      }
      else if (transportType == TransportType.Water)
      {
        if (transportItem.m_ModificationItemIds.Length > 0)
        {
          sections.Add(upgradesSection);
        }

        sections.Add(resourcesSection);
        sections.Add(dismantleSection);
      }
      else if (transportType == TransportType.Air)
      {
        if (transportItem.m_ModificationItemIds.Length > 0)
        {
          sections.Add(upgradesSection);
        }

        sections.Add(resourcesSection);
        sections.Add(dismantleSection);
      }

      // Only a running engine that is Damageable gets the Repair tab.
      if (Data is TransportEngine && (Data as TransportEngine).Damageable)
      {
        sections.Add(reliabilitySection);
      }
    }
    else if (Data is TransportWagon)
    {
      sections.Add(resourcesSection);
      sections.Add(dismantleSection);
    }
    else if (Data is WagonItem)
    {
      sections.Add(resourcesSection);
      sections.Add(dismantleSection);
    }
    else
    {
      // Can never happen
    }
    
    SectionSelector.DisplaySections(sections, sectionSelectorGrid, true);
  }

  protected override void OnFocused()
  {
    // Asks the upgrade reward widget to refresh its animation each time the window gains focus.
    base.OnFocused();
    
    UpgradeReward.RefreshAnimation();
  }

  /// <summary> Handles event when result of dismantle is received. </summary>
  private void OnObjectDismantled(UIEngineWindowDismantleContent sender, DismantleResult result)
  {
    // Close current window
    Close();

    // The window has already closed itself; the dismantle result is passed to the new window
    // through its context.
    UIDismantleWindow.ContextData contextData = new UIDismantleWindow.ContextData();
    contextData.m_DismantleResult = result;

    WindowsManager.Instance.OpenWindow("UIDismantleWindow", contextData);
  }

  /// <summary> Handles close button click. </summary>
  private void OnCloseButtonClicked(UIBaseControl sender)
  {
    Close();
  }

  /// <summary> Handles change of selected section. </summary>
  private void OnSelectedSectionChanged(UISectionSelectorWidget sender, UISectionSelectorWidget.Section section)
  {
    // A section switch changes the upgrade level, the durability mode and which panel is shown,
    // but not the tab list, so the selector flag is not set.
    m_PendingRefreshFlags |= RefreshFlags.TransportStats;
    m_PendingRefreshFlags |= RefreshFlags.Content;
  }

  /// <summary> Handles change of selected upgrade. </summary>
  private void OnSelectedUpgradeChanged(UIEngineWindowModificationSelector sender, EngineModificationItem selectedItem)
  {
    // Only the stats depend on the chosen upgrade, since the level shown comes from its position
    // in the list.
    m_PendingRefreshFlags |= RefreshFlags.TransportStats;
  }
  
  /// <summary> Called by engine every frame. </summary>
  private void Update()
  {
    // Runs every frame; with no pending flags it rebuilds nothing and only clears the state.
    Refresh();
  }
  
  /// <summary> Refreshes window widgets. </summary>
  private void Refresh()
  {
    // The selector goes first, so the CurrentSection read by the stats and content steps sees the
    // new selection.
    if ((m_PendingRefreshFlags & RefreshFlags.SectionSelector) != RefreshFlags.None)
    {
      RefreshSectionSelector();
    }
    
    if ((m_PendingRefreshFlags & RefreshFlags.TransportStats) != RefreshFlags.None)
    {
      RefreshStats();
    }
    
    if ((m_PendingRefreshFlags & RefreshFlags.Content) != RefreshFlags.None)
    {
      RefreshContent();
    }

    // Any flags set by handlers while the steps above run are cleared too, so they do not carry
    // into the next frame.
    m_PendingRefreshFlags = RefreshFlags.None;
    m_PendingFocusInfo = null;
  }

  /// <summary> Refreshes section selector widget. </summary>
  private void RefreshSectionSelector()
  {
    // Picks the requested tab if it exists, otherwise the default. For example,
    // FocusSection(Repair) on a train engine that is not Damageable finds no Repair tab, so Wagons
    // is selected.
    if (m_PendingFocusInfo != null)
    {
      if (SectionSelector.ContainsSection((int) m_PendingFocusInfo.m_Section))
      {
        SectionSelector.SelectSection((int) m_PendingFocusInfo.m_Section);
      }
      else
      {
        SectionSelector.SelectSection((int) GetDefaultSection());
      }
    }
    else
    {
      SectionSelector.SelectSection((int)GetDefaultSection());
    }
  }
  
  /// <summary> Refreshes engine stats. </summary>
  private void RefreshStats()
  {
    // Upgrade level is the selected item's position plus one. For example, with the third upgrade
    // selected the index is 2 and the level shown is 3. Any section other than Modifications shows
    // level 0.
    var sectionId = CurrentSection;

    // Upgrade level
    if (Data is TransportEngine || Data is TransportItem)
    {
      if (sectionId == WindowSection.Modifications)
      {
        int selectedItemIndex =
          ModificationSectionContent.Selector.Items.IndexOf(ModificationSectionContent.Selector.SelectedItem);

        int upgradeLevel = selectedItemIndex + 1;

        EngineStats.DisplayEngineUpgradeLevel(upgradeLevel);
      }
      else
      {
        EngineStats.DisplayEngineUpgradeLevel(0);
      }
    }
    
    // Durability panel
    if (sectionId == WindowSection.Modifications)
    {
      if (Data is TransportEngine || Data is TransportItem)
      {
        int selectedItemIndex =
          ModificationSectionContent.Selector.Items.IndexOf(ModificationSectionContent.Selector.SelectedItem);

        int upgradeLevel = selectedItemIndex + 1;

        Durability.Mode = UIEngineWindowDurability.DisplayMode.Modification;
        Durability.ModificationLevel = upgradeLevel;
      }
      else
      {
        Durability.Mode = UIEngineWindowDurability.DisplayMode.Normal;
      }
    }
    else if (sectionId == WindowSection.Repair)
    {
      Durability.Mode = UIEngineWindowDurability.DisplayMode.Heal;
      Durability.HealPoints = 0;
    }
    else
    {
      Durability.Mode = UIEngineWindowDurability.DisplayMode.Normal;
    }
  }
  
  /// <summary> Refreshes content panel. </summary>
  private void RefreshContent()
  {
    // Activates the panel matching the current section and deactivates the rest, so none is shown
    // when the section is None.
    var sectionId = CurrentSection;

    ModificationSectionContent.gameObject.SetActiveAndUpdateWidgets(
      sectionId == WindowSection.Modifications);
    
    DismantleSectionContent.gameObject.SetActiveAndUpdateWidgets(
      sectionId == WindowSection.Dismantle);
    
    WagonsSectionContent.gameObject.SetActiveAndUpdateWidgets(
      sectionId == WindowSection.Wagons);
    
    ResourcesSectionContent.gameObject.SetActiveAndUpdateWidgets(
      sectionId == WindowSection.Resources);
    
    RepairSectionContent.gameObject.SetActiveAndUpdateWidgets(
      sectionId == WindowSection.Repair);

    // The lock overlay is set after the panels are switched, so it follows the section now shown.
    RefreshContentLock();

    // The guide starts only when a focus request carried an id above zero and Modifications was
    // actually selected. Because the focus is cleared after this Refresh, the guide starts once
    // per request.
    if (m_PendingFocusInfo != null && m_PendingFocusInfo.m_ModificationItemIdToGuideTo > 0 &&
        sectionId == WindowSection.Modifications)
    {
      ModificationSectionContent.StartGuideInstallingModification(
        m_PendingFocusInfo.m_ModificationItemIdToGuideTo,
        WindowCamera);
    }
  }

  /// <summary> Refreshes content lock. </summary>
  private void RefreshContentLock()
  {
    // Modifications and Dismantle show the lock with the feature's requirement error when
    // requirements fail. Repair shows the lock with the infinite reliability caption for an engine
    // or wagon that is not Damageable. All other sections hide the lock.
    WindowSection sectionId = CurrentSection;

    if (sectionId == WindowSection.Modifications || sectionId == WindowSection.Dismantle)
    {
      var featureToCheck = sectionId == WindowSection.Modifications
        ? GameFeature.Modification
        : GameFeature.Dismantling;

      // Receives the error from CheckRequirements; if it holds no value, the caption is left
      // empty.
      var errorValue = new OptionalOut<GameError>();

      if (GameFeatureUtility.CheckRequirements(featureToCheck, errorValue))
      {
        ContentLockButton.gameObject.SetActive(false);
      }
      else
      {
        ContentLockButton.gameObject.SetActive(true);
        ContentLockButton.Caption = errorValue.Value != null ? errorValue.Value.GetMessage() : String.Empty;
      }
    }
    else if (sectionId == WindowSection.Repair)
    {
      if (Data is TransportEngine && !(Data as TransportEngine).Damageable)
      {
        ContentLockButton.gameObject.SetActive(true);
        ContentLockButton.Caption = LocMan.GetStr("transinfo_win_reliability_infinite");
      }
      else if (Data is TransportWagon && !(Data as TransportWagon).Damageable)
      {
        ContentLockButton.gameObject.SetActive(true);
        ContentLockButton.Caption = LocMan.GetStr("transinfo_win_reliability_infinite");
      }
      else
      {
        ContentLockButton.gameObject.SetActive(false);
      }
    }
    else
    {
      ContentLockButton.gameObject.SetActive(false);
    }
  }

  /// <summary> Focuses on the given section. </summary>
  public void FocusSection(WindowSection section)
  {
    // Takes effect on the next Update; every part is rebuilt, and the section falls back to the
    // default if its tab is absent.
    m_PendingFocusInfo = new FocusInfo(section);
    m_PendingRefreshFlags = RefreshFlags.All;
  }

  /// <summary> Focuses on the given modification. </summary>
  public void FocusModification(int modificationItemId)
  {
    // Selects Modifications and guides to the given item, but only if that tab exists for this
    // data.
    m_PendingFocusInfo = new FocusInfo(WindowSection.Modifications, modificationItemId);
    m_PendingRefreshFlags = RefreshFlags.All;
  }

  /// <summary>
  /// Train maps to Wagons; water, air and both wagon kinds map to Resources. Each default is in the
  /// tab list built for the same data. Anything else returns None.
  /// </summary>
  private WindowSection GetDefaultSection()
  {
    if (Data is TransportEngine || Data is TransportItem)
    {
      TransportItem transportItem = 
        Data is TransportEngine ? (Data as TransportEngine).ItemData : (Data as TransportItem);

      TransportType transportType = transportItem.m_transportType;
      if (transportType == TransportType.Train)
      {
        return WindowSection.Wagons;
      }
      else if (transportType == TransportType.Water)
      {
        return WindowSection.Resources;
      }
      else if (transportType == TransportType.Air)
      {
        return WindowSection.Resources;
      }
    }
    else if (Data is TransportWagon || Data is WagonItem)
    {
      return WindowSection.Resources;
    }
    
    return WindowSection.None;
  }

  /// <summary>
  /// Some tags resolve only when their widget exists or is active; otherwise they fall through to
  /// the base window. For example, DISMANTLE_SECTION falls through when no tab has the Dismantle
  /// id.
  /// </summary>
  public override GameObject LocateWidget(String tag)
  {
    if (tag  == WIDGET_CLOSE)
    {
      return CloseButton.gameObject;
    }
    else if (tag == WIDGET_STATS)
    {
      return EngineStats.gameObject;
    }
    else if (tag == WIDGET_INSTALL_PRICE)
    {
      return ModificationSectionContent.Panel.ResourcesContainer.gameObject;
    }
    else if (tag == WIDGET_INSTALL_BUTTON)
    {
      return ModificationSectionContent.Panel.InstallButton.gameObject;
    }
    else if (tag == WIDGET_RESEARCH_BUTTON)
    {
      return ModificationSectionContent.Panel.RedirectResearchButton.gameObject;
    }
    else if (tag == WIDGET_DISMANTLE_REWARD)
    {
      return DismantleSectionContent.CaptionLabel.gameObject;
    }
    else if (tag == WIDGET_DISMANTLE_SECTION)
    {
      int dismantleSectionId = (int) WindowSection.Dismantle;
      var dismantleSection = 
        SectionSelector.SectionButtons.FirstOrDefault(arg => arg.SectionId == dismantleSectionId);
      if (dismantleSection != null)
      {
        return dismantleSection.gameObject;
      }
    }
    else if (tag == WIDGET_FIRST_NOT_INSTALLED_UPGRADE)
    {
      TransportEngine engine = Data as TransportEngine;
      if (engine != null)
      {
        // The engine's modification level is used directly as a widget index, so level 2 picks the
        // third item widget. A level equal to or above the widget count falls through to the base
        // window.
        int firstNotInstalledId = engine.Modification.Level;
        if (firstNotInstalledId >= 0 && 
            firstNotInstalledId < ModificationSectionContent.Selector.ItemsWidgets.Count)
        {
          var itemWidget = ModificationSectionContent.Selector.ItemsWidgets[firstNotInstalledId];
          if (itemWidget != null && itemWidget.SelectButton != null)
          {
            return itemWidget.SelectButton.gameObject;
          }
        }
      }
    }
    else if (tag == WIDGET_REPAIR_SECTION_CONTENT)
    {
      return RepairSectionContent.gameObject;
    }
    else if (tag == WIDGET_MAX_UPGRADE_REWARD)
    {
      // Autoheal hides itself when it has no data or the engine is not damageable, so in that case
      // this tag falls through.
      if (UpgradeReward.gameObject.activeSelf)
      {
        return UpgradeReward.MainButton.gameObject;
      }
    }
    else if (tag == WIDGET_AUTOHEAL)
    {
      if (Autoheal.gameObject.activeSelf)
      {
        return Autoheal.MainButton.gameObject;
      }
    }

    return base.LocateWidget(tag);
  }

  /// <summary>
  /// Always reports that the event was not handled.
  /// </summary>
  bool ITestScriptEntity.CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int componentContextId)
  {
    // Nothing to do by default
    return false;
  }
  
  #endregion
}
