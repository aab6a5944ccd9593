/*
 * Builds and keeps two scrolling rows of slots for one transport type in the depot window. The top
 * row holds exploitable engines plus buy-gold, assemble and add-slot panels; the bottom row holds
 * non-exploitable engines and one assemble panel. Refresh returns every panel to per-type pools,
 * then creates UIDepoWindowSlot data objects in a fixed order with rising global indices and hands
 * them to the two rows. A slot gets a display panel only when it raises RefreshSlot (on a Visible
 * change, repair, item use or panel refresh): the widget then pools the old panel and pulls one
 * that matches the engine's state. Toggling exploitation moves a slot between rows and blocks
 * input through OnNeedBlockInput, and UnblockInput releases it after the move completes and a
 * short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;


public class UIDepoWindowSlicedWidget : MonoBehaviour
{
    [SerializeField]
    private UIDepoWindowMoveContent m_TopContent;
    [SerializeField]
    private UIDepoWindowMoveContent m_BottomContent;
    [SerializeField]
    private Transform m_PoolTransgorm;
    [SerializeField]
    private UILabel m_AmountLabel;
    [SerializeField]
    private GameObject m_DepoEnginePrefab;
    [SerializeField]
    private GameObject m_DepoPanelPrefab;
    /// <summary>
    /// Pools of inactive panels parked under m_PoolTransgorm; each panel component type has its own
    /// pool, even where two types are built from the same engine prefab.
    /// </summary>
    private List<UIItemPanel> m_ItemPanelPool = new List<UIItemPanel>();
    private List<UIRepairableItem> m_RepairableItemPool = new List<UIRepairableItem>();
    private List<UIInventoryItem> m_InventoryItemPool = new List<UIInventoryItem>();
    /// <summary>
    /// Active lists record panels lent to slots, so PushAllPanels can return them in bulk; a panel
    /// moves to its pool when released and back here when pulled.
    /// </summary>
    private List<UIItemPanel> m_ItemPanelActive = new List<UIItemPanel>();
    private List<UIRepairableItem> m_RepairableItemActive = new List<UIRepairableItem>();
    private List<UIInventoryItem> m_InventoryItemActive = new List<UIInventoryItem>();
    /// <summary>
    /// True while a slot is sliding between rows; SlotExploitChange ignores every toggle until
    /// UnblockInput clears it.
    /// </summary>
    private bool m_LockInput;
    public event Action<bool> OnNeedBlockInput;
    /// <summary>
    /// Starts at Wagon, which Refresh handles by only emptying both rows, so nothing shows until a
    /// transport section is set.
    /// </summary>
    private DepoSection m_InventorySection = DepoSection.Wagon;
    /// <summary>
    /// Running global index given to each new slot; it is kept between builds when repositionPanel
    /// is false.
    /// </summary>
    private int m_Index;
    /// <summary>
    /// Returns a fresh list with top slots first, so callers can iterate it while the rows' own
    /// lists are cleared.
    /// </summary>
    public List<UIDepoWindowSlot> GetAllSlots()
    {
        List<UIDepoWindowSlot> result = new List<UIDepoWindowSlot>();
        result.AddRange(m_TopContent.m_Slots);
        result.AddRange(m_BottomContent.m_Slots);
        return result;
    }
    /// <summary>
    /// Both rows share one completion handler, which works out which row to take the moved slot out
    /// of.
    /// </summary>
    private void Awake()
    {
        m_TopContent.AddSlotComplete += ContentAddSlotComplete;
        m_BottomContent.AddSlotComplete += ContentAddSlotComplete;
    }
    /// <summary>
    /// The slot was animated into one row, so the same instance is removed from the other row;
    /// input is then released later by the coroutine.
    /// </summary>
    private void ContentAddSlotComplete(UIDepoWindowSlot slot, UIDepoWindowMoveContent content)
    {
        if (content == m_TopContent)
        {
            m_BottomContent.RemoveSlot(slot);
        }
        else if (content == m_BottomContent)
        {
            m_TopContent.RemoveSlot(slot);
        }
        StartCoroutine(UnblockInput());
    }
    /// <summary>
    /// Waits half a second plus the end of a frame for the slide to settle; it only raises
    /// OnNeedBlockInput(false) if a lock is still held, so repeated completions unblock at most
    /// once per lock.
    /// </summary>
    private IEnumerator UnblockInput()
    {
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForEndOfFrame();
        if (m_LockInput)
        {
            m_LockInput = false;
            if (OnNeedBlockInput != null)
            {
                OnNeedBlockInput(false);
            }
        }
    }
    public void SetWindow(UIDepoWindow depoWindow)
    {
        m_TopContent.m_UIDepoWindow = depoWindow;
        m_BottomContent.m_UIDepoWindow = depoWindow;
    }
    /// <summary>
    /// Rebuilds only when the section actually changes; calling with the current section does
    /// nothing, so use Refresh to force a rebuild.
    /// </summary>
    public void SetDepoSection(DepoSection section)
    {
        if (m_InventorySection != section)
        {
            m_InventorySection = section;
            Refresh(true);
        }
    }
    /// <summary>
    /// Train, Water and Air build panels; Wagon and any other section just empty both rows.
    /// </summary>
    public void Refresh(bool repositionPanel = true)
    {
        switch (m_InventorySection)
        {
            case DepoSection.Train:
                CreateTransportPanels(TransportType.Train, repositionPanel);
                break;
            case DepoSection.Water:
                CreateTransportPanels(TransportType.Water, repositionPanel);
                break;
            case DepoSection.Air:
                CreateTransportPanels(TransportType.Air, repositionPanel);
                break;
            default:
                PushAllPanels();
                break;
        }
    }
    /// <summary>
    /// The build order fixes the global index order: a buy-gold panel first for Train and Water,
    /// then free, broken and occupied engines, then assemble panels for free slots. Example for
    /// Train with repositionPanel true, 2 free engines, 1 broken, none occupied and 1 free exploit
    /// slot: buy-gold 0, free 1 and 2, broken 3, assemble 4, then the bottom assemble at
    /// int.MaxValue - 10 and add-slot at int.MaxValue - 9, and m_Index ends at 5.
    /// </summary>
    private void CreateTransportPanels(TransportType transportType, bool repositionPanel = true)
    {
        if (repositionPanel)
        {
            // When false, numbering continues from the last build's value instead of restarting at
            // zero.
            m_Index = 0;
        }
        PushAllPanels();
        if (m_InventorySection == DepoSection.Train)
        {
            CreateSlot(UIItemPanel.UIItemPanelType.buygold, TransportInventorySection.Train, m_TopContent, m_Index);
            m_Index++;
        }
        if (m_InventorySection == DepoSection.Water)
        {
            CreateSlot(UIItemPanel.UIItemPanelType.buygold, TransportInventorySection.Water, m_TopContent, m_Index);
            m_Index++;
        }
        // Groups are filtered separately from the same engine list; m_InventoryHide is checked
        // only for the free group, and each group is sorted with TransportEngine.CompareDefaut.
        var engines = TransportManager.Instance.Engines.Where(item => item.Type == transportType).ToList();
        var brokenEngines = engines.Where(item => item.Broken).ToList();
        brokenEngines.Sort(TransportEngine.CompareDefaut);
        var occupiedEngines = engines.Where(item => item.Occupied).ToList();
        occupiedEngines.Sort(TransportEngine.CompareDefaut);
        var freeEngines = engines.Where(item => !item.ItemData.m_InventoryHide && !item.Broken && !item.Occupied).ToList();
        freeEngines.Sort(TransportEngine.CompareDefaut);
        foreach (var engine in freeEngines)
        {
            CreateSlot(engine, m_Index);
            m_Index++;
        }
        foreach (var engine in brokenEngines)
        {
            CreateSlot(engine, m_Index);
            m_Index++;
        }
        foreach (var engine in occupiedEngines)
        {
            CreateSlot(engine, m_Index);
            m_Index++;
        }
        // Always true here, because Refresh calls this only for these three sections; it maps the
        // section to its TransportType and TransportInventorySection.
        if (m_InventorySection == DepoSection.Air || m_InventorySection == DepoSection.Train || m_InventorySection == DepoSection.Water)
        {
            TransportInventorySection section;
            TransportType type;
            if (m_InventorySection == DepoSection.Air)
            {
                type = TransportType.Air;
                section = TransportInventorySection.Air;
            }
            else if (m_InventorySection == DepoSection.Water)
            {
                type = TransportType.Water;
                section = TransportInventorySection.Water;
            }
            else
            {
                type = TransportType.Train;
                section = TransportInventorySection.Train;
            }
            UpdateBuyPanels(type, section);
            // The two trailing panels take indices near int.MaxValue so they order after every
            // engine slot. m_Index is saved and restored so later numbering continues from the
            // real end. Starting 10 below the maximum leaves room for the two increments without
            // overflow.
            int tmp = m_Index;
            m_Index = int.MaxValue - 10;
            CreateSlot(UIItemPanel.UIItemPanelType.assemble, section, m_BottomContent, m_Index);
            m_Index++;
            CreateSlot(UIItemPanel.UIItemPanelType.addslot, section, m_TopContent, m_Index);
            m_Index++;
            m_Index = tmp;
        }
        // Both rows scroll back to their start only on a full rebuild.
        if (repositionPanel)
        {
            m_TopContent.ResetPosition();
            m_BottomContent.ResetPosition();
        }
    }
    /// <summary>
    /// Shows the free exploit slot count and adjusts the top row's assemble panels toward that
    /// number, adding new ones at the current m_Index or removing those with the highest global
    /// index first. Example: 3 free slots and 5 existing assemble panels gives buyPanelsCount -2,
    /// so the two with the largest m_GlobalIndex are removed. With 0 free slots and none existing,
    /// nothing changes.
    /// </summary>
    private void UpdateBuyPanels(TransportType transportType, TransportInventorySection section)
    {
        int freeEnginesCount = TransportManager.Instance.ExploitController.GetFreeSlotsCount(transportType);
        // The label's parent object is switched on every call, including calls from
        // SlotExploitChange.
        m_AmountLabel.transform.parent.gameObject.SetActive(true);
        m_AmountLabel.text = freeEnginesCount.ToString();
        var buyPanels = m_TopContent.GetSlotsByType(UIItemPanel.UIItemPanelType.assemble).OrderByDescending(x => x.m_GlobalIndex).ToList();
        var buyPanelsCount = freeEnginesCount - buyPanels.Count();
        if (buyPanelsCount > 0)
        {
            for (int i = 0; i < buyPanelsCount; i++)
            {
                CreateSlot(UIItemPanel.UIItemPanelType.assemble, section, m_TopContent, m_Index);
                m_Index++;
            }
        }
        else
        {
            for (int i = 0; i < Mathf.Abs(buyPanelsCount); i++)
            {
                m_TopContent.RemoveSlot(buyPanels[i]);
            }
        }
    }
    /// <summary>
    /// Looks in the top row first and asks the bottom row only when the top lookup gives null.
    /// </summary>
    public UIDepoWindowSlot GetSlotByEngineID(int id)
    {
        UIDepoWindowSlot slot = m_TopContent.GetSlotByEngineID(id);
        if (slot == null)
        {
            slot = m_BottomContent.GetSlotByEngineID(id);
        }
        return slot;
    }
    /// <summary>
    /// The request goes to both rows, because the widget does not check which row holds the engine.
    /// </summary>
    public void MoveToSlotWithEngineId(int id, bool highlightMainButton = false, bool highlightInfoButton = false, bool instant = false)
    {
        m_TopContent.MoveToSlotWithEngineId(id, highlightMainButton, highlightInfoButton, instant);
        m_BottomContent.MoveToSlotWithEngineId(id, highlightMainButton, highlightInfoButton, instant);
    }
    /// <summary>
    /// The engine's Exploitable flag picks the row. No panel is attached here; one is pulled only
    /// when the slot's Visible flips to true and raises RefreshSlot.
    /// </summary>
    private void CreateSlot(TransportEngine engine, int index)
    {
        UIDepoWindowSlot slotInfo = new UIDepoWindowSlot();
        slotInfo.RefreshSlot += SlotRefreshSlot;
        slotInfo.ExploitChange += SlotExploitChange;
        slotInfo.Init(engine);
        slotInfo.m_GlobalIndex = index;
        if (engine.Exploitable)
        {
            m_TopContent.InstantAddComponent(slotInfo);
        }
        else
        {
            m_BottomContent.InstantAddComponent(slotInfo);
        }
    }
    /// <summary>
    /// Slot for a non-engine panel (buy gold, assemble, add slot), put in the row the caller names.
    /// </summary>
    private void CreateSlot(UIItemPanel.UIItemPanelType panelType, TransportInventorySection transportType, UIDepoWindowMoveContent moveContent, int index)
    {
        UIDepoWindowSlot slotInfo = new UIDepoWindowSlot();
        slotInfo.RefreshSlot += SlotRefreshSlot;
        slotInfo.ExploitChange += SlotExploitChange;
        slotInfo.Init(panelType, transportType);
        slotInfo.m_GlobalIndex = index;
        moveContent.InstantAddComponent(slotInfo);
    }
    /// <summary>
    /// Does nothing while a move is locked. If the toggle succeeds, input is locked and the slot is
    /// animated into the row for its new exploit state until ContentAddSlotComplete runs. Assemble
    /// panels are recounted on every unlocked call, even when the slot has no engine or the toggle
    /// fails.
    /// </summary>
    public void SlotExploitChange(UIDepoWindowSlot slot)
    {
        if (m_LockInput)
        {
            return;
        }
        if (slot.m_Engine != null && Tools.ChangeTransportEngineExploit(slot.m_Engine))
        {
            m_LockInput = true;
            if (OnNeedBlockInput != null)
            {
                OnNeedBlockInput(true);
            }
            if (slot.m_Engine.Exploitable)
            {
                m_TopContent.AddSlotFromMoveContent(slot);
            }
            else
            {
                m_BottomContent.AddSlotFromMoveContent(slot);
            }
        }
        // Same mapping as in CreateTransportPanels, except any section that is neither Air nor
        // Water, Wagon included, falls back to Train.
        TransportInventorySection section;
        TransportType type;
        if (m_InventorySection == DepoSection.Air)
        {
            type = TransportType.Air;
            section = TransportInventorySection.Air;
        }
        else if (m_InventorySection == DepoSection.Water)
        {
            type = TransportType.Water;
            section = TransportInventorySection.Water;
        }
        else
        {
            type = TransportType.Train;
            section = TransportInventorySection.Train;
        }
        UpdateBuyPanels(type, section);
    }
    /// <summary>
    /// Order matters: each slot's Destroy first sends its panel back to a pool through
    /// SlotRefreshSlot; then any panels still in the active lists are swept; only then are all
    /// lists cleared.
    /// </summary>
    private void PushAllPanels()
    {
        foreach (var slot in GetAllSlots())
        {
            slot.Destroy();
        }
        foreach (var item in m_ItemPanelActive)
        {
            item.gameObject.SetActive(false);
            item.transform.SetParent(m_PoolTransgorm);
            m_ItemPanelPool.Add(item);
        }
        foreach (var item in m_InventoryItemActive)
        {
            item.gameObject.SetActive(false);
            item.transform.SetParent(m_PoolTransgorm);
            m_InventoryItemPool.Add(item);
        }
        foreach (var item in m_RepairableItemActive)
        {
            item.gameObject.SetActive(false);
            item.transform.SetParent(m_PoolTransgorm);
            m_RepairableItemPool.Add(item);
        }
        // The rows' slot lists are cleared directly rather than through RemoveSlot.
        m_TopContent.m_Slots.Clear();
        m_BottomContent.m_Slots.Clear();
        m_ItemPanelActive.Clear();
        m_InventoryItemActive.Clear();
        m_RepairableItemActive.Clear();
    }
    /// <summary>
    /// Releases whatever panel the slot holds; the Contains check stops a panel from being pooled
    /// twice. If the slot is visible, it then pulls a panel by kind: a repairable panel for broken
    /// or repairing engines, an inventory panel for other engines, an item panel for info slots. A
    /// slot with neither an engine nor panel data ends up with no content, which is how Destroy
    /// empties a slot.
    /// </summary>
    private void SlotRefreshSlot(UIDepoWindowSlot slot)
    {
        if (slot.m_UIInventoryItem != null)
        {
            if (!m_InventoryItemPool.Contains(slot.m_UIInventoryItem))
            {
                slot.m_UIInventoryItem.gameObject.SetActive(false);
                slot.m_UIInventoryItem.transform.SetParent(m_PoolTransgorm);
                m_InventoryItemActive.Remove(slot.m_UIInventoryItem);
                m_InventoryItemPool.Add(slot.m_UIInventoryItem);
            }
            // The reference is cleared even if the panel was already pooled, so the slot never
            // points at a pooled panel.
            slot.m_UIInventoryItem = null;
        }
        if (slot.m_UIRepairableItem != null)
        {
            if (!m_RepairableItemPool.Contains(slot.m_UIRepairableItem))
            {
                slot.m_UIRepairableItem.gameObject.SetActive(false);
                slot.m_UIRepairableItem.transform.SetParent(m_PoolTransgorm);
                m_RepairableItemActive.Remove(slot.m_UIRepairableItem);
                m_RepairableItemPool.Add(slot.m_UIRepairableItem);
            }
            slot.m_UIRepairableItem = null;
        }
        if (slot.m_UIItemPanel != null)
        {
            if (!m_ItemPanelPool.Contains(slot.m_UIItemPanel))
            {
                slot.m_UIItemPanel.gameObject.SetActive(false);
                slot.m_UIItemPanel.transform.SetParent(m_PoolTransgorm);
                m_ItemPanelActive.Remove(slot.m_UIItemPanel);
                m_ItemPanelPool.Add(slot.m_UIItemPanel);
            }
            slot.m_UIItemPanel = null;
        }
        if (slot.Visible)
        {
            if (slot.m_Engine != null)
            {
                if (slot.m_Engine.State == TransportEngineState.Broken || slot.m_Engine.State == TransportEngineState.Repairing)
                {
                    slot.SetContent(PullRepairableEnginePanel());
                }
                else
                {
                    slot.SetContent(PullEnginePanel());
                }
            }
            else if (slot.m_PanelData != null)
            {
                slot.SetContent(PullItemPanel());
            }
        }
    }
    /// <summary>
    /// Each Pull method reuses the first pooled panel or instantiates a new one, activates it and
    /// records it as active; the caller passes it to SetContent.
    /// </summary>
    private UIRepairableItem PullRepairableEnginePanel()
    {
        UIRepairableItem panel = null;
        if (m_RepairableItemPool.Count > 0)
        {
            panel = m_RepairableItemPool[0];
            m_RepairableItemPool.RemoveAt(0);
        }
        else
        {
            panel = CreateRepairableEnginePanel();
        }
        panel.gameObject.SetActive(true);
        m_RepairableItemActive.Add(panel);
        return panel;
    }
    private UIInventoryItem PullEnginePanel()
    {
        UIInventoryItem panel = null;
        if (m_InventoryItemPool.Count > 0)
        {
            panel = m_InventoryItemPool[0];
            m_InventoryItemPool.RemoveAt(0);
        }
        else
        {
            panel = CreateEnginePanel();
        }
        panel.gameObject.SetActive(true);
        m_InventoryItemActive.Add(panel);
        return panel;
    }
    private UIItemPanel PullItemPanel()
    {
        UIItemPanel panel = null;
        if (m_ItemPanelPool.Count > 0)
        {
            panel = m_ItemPanelPool[0];
            m_ItemPanelPool.RemoveAt(0);
        }
        else
        {
            panel = CreateItemPanel();
        }
        panel.gameObject.SetActive(true);
        m_ItemPanelActive.Add(panel);
        return panel;
    }
    /// <summary>
    /// The indexed overloads also stamp the panel's UIDepoWindowMovePanel with the index (and the
    /// item and engine ids for engines) and name the object with the index padded to six digits,
    /// for example 42 becomes "000042".
    /// </summary>
    private UIItemPanel PullItemPanel(int index)
    {
        UIItemPanel panel = null;
        UIDepoWindowMovePanel movePanel = null;
        if (m_ItemPanelPool.Count > 0)
        {
            panel = m_ItemPanelPool[0];
            m_ItemPanelPool.RemoveAt(0);
        }
        else
        {
            panel = CreateItemPanel();
        }
        movePanel = panel.gameObject.GetComponent<UIDepoWindowMovePanel>();
        movePanel.m_Index = index;
        panel.gameObject.SetActive(true);
        panel.gameObject.name = index.ToString("000000");
        m_ItemPanelActive.Add(panel);
        return panel;
    }
    private UIRepairableItem PullRepairableEnginePanel(int index, TransportEngine engine)
    {
        UIRepairableItem panel = null;
        UIDepoWindowMovePanel movePanel = null;
        if (m_RepairableItemPool.Count > 0)
        {
            panel = m_RepairableItemPool[0];
            m_RepairableItemPool.RemoveAt(0);
        }
        else
        {
            panel = CreateRepairableEnginePanel();
        }
        movePanel = panel.gameObject.GetComponent<UIDepoWindowMovePanel>();
        movePanel.m_Index = index;
        movePanel.m_ItemId = engine.ItemData.m_itemId;
        movePanel.m_EngineId = engine.Id;
        panel.gameObject.name = index.ToString("000000");
        panel.gameObject.SetActive(true);
        m_RepairableItemActive.Add(panel);
        return panel;
    }
    private UIInventoryItem PullEnginePanel(int index, TransportEngine engine)
    {
        UIInventoryItem panel = null;
        UIDepoWindowMovePanel movePanel = null;
        if (m_InventoryItemPool.Count > 0)
        {
            panel = m_InventoryItemPool[0];
            m_InventoryItemPool.RemoveAt(0);
        }
        else
        {
            panel = CreateEnginePanel();
        }
        movePanel = panel.gameObject.GetComponent<UIDepoWindowMovePanel>();
        movePanel.m_Index = index;
        movePanel.m_ItemId = engine.ItemData.m_itemId;
        movePanel.m_EngineId = engine.Id;
        panel.gameObject.name = index.ToString("000000");
        panel.gameObject.SetActive(true);
        m_InventoryItemActive.Add(panel);
        return panel;
    }
    /// <summary>
    /// The engine prefab is shared with repairable panels and the component is added at creation,
    /// so a pooled object is only reused as the same kind.
    /// </summary>
    private UIInventoryItem CreateEnginePanel()
    {
        GameObject itemPanelGo = Tools.Instantiate(m_DepoEnginePrefab, gameObject);
        itemPanelGo.SetActive(false);
        UIInventoryItem panel = itemPanelGo.AddComponent<UIInventoryItem>();
        return panel;
    }
    private UIItemPanel CreateItemPanel()
    {
        GameObject itemPanelGo = Tools.Instantiate(m_DepoPanelPrefab, gameObject);
        itemPanelGo.SetActive(false);
        // The item panel prefab already carries UIItemPanel, so the component is read rather than
        // added.
        UIItemPanel panel = itemPanelGo.GetComponent<UIItemPanel>();
        return panel;
    }
    private UIRepairableItem CreateRepairableEnginePanel()
    {
        GameObject panelGo = Tools.Instantiate(m_DepoEnginePrefab, gameObject);
        panelGo.SetActive(false);
        UIRepairableItem panel = panelGo.AddComponent<UIRepairableItem>();
        return panel;
    }
}
/// <summary>
/// Serializable data for one slot: either an engine or an info panel, its place in a row, and the
/// pooled panel that currently shows it, if any.
/// </summary>
[Serializable]
public class UIDepoWindowSlot
{
    /// <summary>
    /// Describes a non-engine slot: which item panel variant it is and which transport section it
    /// targets.
    /// </summary>
    public class InfoPanelData
    {
        public UIItemPanel.UIItemPanelType m_PanelType;
        public TransportInventorySection m_TransportType;
    }
    /// <summary>
    /// RefreshSlot is how a slot asks its owner to swap its panel; with no subscriber, Refresh does
    /// nothing, not even unsubscribing panel events.
    /// </summary>
    public event Action<UIDepoWindowSlot> RefreshSlot;
    public event Action<UIDepoWindowSlot> ExploitChange;
    public Transform m_GridTransform;
    public Vector3 m_Position;
    public int m_GlobalIndex;
    public int m_LocalIndex;
    public TransportEngine m_Engine;
    public InfoPanelData m_PanelData;
    public UIInventoryItem m_UIInventoryItem;
    public UIRepairableItem m_UIRepairableItem;
    public UIItemPanel m_UIItemPanel;
    private UICustomDraggablePanel m_DraggablePanel;
    private UICustomDragPanelContents m_DragPanelContent;
    /// <summary>
    /// Set when the slot moves from one grid to another, so the next UpdateLocalIndex repositions
    /// the slot even if the index is unchanged.
    /// </summary>
    private bool m_ForsedUpdatePosition;
    private DG.Tweening.Tweener m_SlotMoveTweener;
    private bool m_Visible;
    /// <summary>
    /// Setting the same value is ignored; any change calls Refresh, so the owner releases or pulls
    /// a panel.
    /// </summary>
    public bool Visible
    {
        get
        {
            return m_Visible;
        }
        set
        {
            if (value != m_Visible)
            {
                m_Visible = value;
                Refresh();
            }
        }
    }
    /// <summary>
    /// The two Init overloads exclude each other: each clears the other's data, so SlotRefreshSlot
    /// can branch on which one is non-null.
    /// </summary>
    public void Init(TransportEngine engine)
    {
        m_Engine = engine;
        m_PanelData = null;
    }
    public void Init(UIItemPanel.UIItemPanelType panelType, TransportInventorySection transportType)
    {
        m_PanelData = new InfoPanelData { m_PanelType = panelType, m_TransportType = transportType, };
        m_Engine = null;
    }
    /// <summary>
    /// The local index maps to an x offset of 360 units per slot, so index 3 gives x = 1080. A
    /// visible panel slides there over 0.2 seconds. If the panel sits more than 1 unit off the row
    /// vertically, both the start and end points are moved 100 units along Vector3.back before the
    /// slide.
    /// </summary>
    public void UpdateLocalIndex(int index)
    {
        if (index != m_LocalIndex || m_ForsedUpdatePosition)
        {
            m_ForsedUpdatePosition = false;
            m_LocalIndex = index;
            float x = m_LocalIndex * 360.0f;
            m_Position = new Vector3(x, 0, 0);
            if (Visible)
            {
                Transform t = null;
                if (m_UIInventoryItem != null)
                {
                    t = m_UIInventoryItem.transform;
                }
                else if (m_UIRepairableItem != null)
                {
                    t = m_UIRepairableItem.transform;
                }
                else if (m_UIItemPanel != null)
                {
                    t = m_UIItemPanel.transform;
                }
                if (t != null)
                {
                    Vector3 toPosition = new Vector3(x, 0, 0);
                    Vector3 currPosition = t.localPosition;
                    if (Mathf.Abs(currPosition.y) > 1)
                    {
                        toPosition += Vector3.back * 100;
                        currPosition += Vector3.back * 100;
                    }
                    t.localPosition = currPosition;
                    // The old tween's onKill is cleared before killing it, so only the newest
                    // tween's callback runs UpdateLocalPosition.
                    if (m_SlotMoveTweener != null)
                    {
                        m_SlotMoveTweener.onKill = null;
                        m_SlotMoveTweener.Kill();
                    }
                    m_SlotMoveTweener = t.SavedDOLocalMove(toPosition, 0.2f);
                    // When the tween ends or is killed, the panel snaps exactly to m_Position.
                    m_SlotMoveTweener.onKill = UpdateLocalPosition;
                }
            }
        }
    }
    /// <summary>
    /// Checks the three panel references in a fixed priority and moves only the first non-null one.
    /// </summary>
    public void UpdateLocalPosition()
    {
        if (m_UIInventoryItem != null)
        {
            m_UIInventoryItem.transform.localPosition = m_Position;
        }
        else if (m_UIRepairableItem != null)
        {
            m_UIRepairableItem.transform.localPosition = m_Position;
        }
        else if (m_UIItemPanel != null)
        {
            m_UIItemPanel.transform.localPosition = m_Position;
        }
    }
    private void OnDestroy()
    {
        if (m_SlotMoveTweener != null)
        {
            m_SlotMoveTweener.Kill();
        }
    }
    /// <summary>
    /// A forced reposition is flagged only when moving from one non-null grid to another, not on
    /// the first assignment. Every held panel is reparented and its scale reset to one.
    /// </summary>
    public void SetGridTransform(Transform gridTransform)
    {
        if (m_GridTransform != gridTransform && m_GridTransform != null)
        {
            m_ForsedUpdatePosition = true;
        }
        m_GridTransform = gridTransform;
        if (m_UIInventoryItem != null)
        {
            m_UIInventoryItem.transform.SetParent(m_GridTransform);
            m_UIInventoryItem.transform.localScale = Vector3.one;
        }
        if (m_UIRepairableItem != null)
        {
            m_UIRepairableItem.transform.SetParent(m_GridTransform);
            m_UIRepairableItem.transform.localScale = Vector3.one;
        }
        if (m_UIItemPanel != null)
        {
            m_UIItemPanel.transform.SetParent(m_GridTransform);
            m_UIItemPanel.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Stores the panel for later SetContent calls and also relinks the current drag contents if
    /// one is attached.
    /// </summary>
    public void SetDraggablePanel(UICustomDraggablePanel draggablepanel)
    {
        m_DraggablePanel = draggablepanel;
        if (m_DragPanelContent != null)
        {
            m_DragPanelContent.draggablePanel = m_DraggablePanel;
        }
    }
    /// <summary>
    /// Each SetContent overload parents the panel to the grid at the slot's position, links its
    /// drag contents to the stored draggable panel and keeps a reference. The panel must have a
    /// UICustomDragPanelContents in its children.
    /// </summary>
    public void SetContent(UIItemPanel panel)
    {
        panel.transform.SetParent(m_GridTransform);
        panel.transform.localScale = Vector3.one;
        panel.transform.localPosition = m_Position;
        m_DragPanelContent = panel.GetComponentInChildren<UICustomDragPanelContents>();
        m_DragPanelContent.draggablePanel = m_DraggablePanel;
        panel.gameObject.SetActive(true);
        m_UIItemPanel = panel;
        if (m_PanelData != null)
        {
            panel.Init(m_PanelData.m_PanelType, m_PanelData.m_TransportType);
        }
        panel.m_TopCableFix.SetActive(false);
    }
    public void SetContent(UIInventoryItem panel)
    {
        panel.transform.SetParent(m_GridTransform);
        panel.transform.localScale = Vector3.one;
        panel.transform.localPosition = m_Position;
        m_DragPanelContent = panel.GetComponentInChildren<UICustomDragPanelContents>();
        m_DragPanelContent.draggablePanel = m_DraggablePanel;
        panel.gameObject.SetActive(true);
        m_UIInventoryItem = panel;
        panel.m_ShowTopCableFix = false;
        if (m_Engine != null)
        {
            // The inventory panel is initialised only for engine slots. Its three subscriptions
            // are removed again in Refresh before the panel goes back to a pool.
            panel.Init(m_Engine, false, false, null, true);
        }
        panel.OnExploitChange += PanelOnExploitChange;
        panel.OnItemUse += PanelOnItemUse;
        panel.OnRefresh += PanelOnRefresh;
    }
    public void SetContent(UIRepairableItem panel)
    {
        panel.transform.SetParent(m_GridTransform);
        panel.transform.localScale = Vector3.one;
        panel.transform.localPosition = m_Position;
        m_DragPanelContent = panel.GetComponentInChildren<UICustomDragPanelContents>();
        m_DragPanelContent.draggablePanel = m_DraggablePanel;
        panel.gameObject.SetActive(true);
        m_UIRepairableItem = panel;
        panel.m_ShowTopCableFix = false;
        // Init gets m_Engine directly; the owner pulls repairable panels only for engine slots.
        panel.Init(m_Engine, false, true);
        panel.OnExploitChange += PanelOnExploitChange;
        panel.OnStartRepairing += PanelOnStartRepairing;
        panel.OnRepairComplete += PanelOnRepairComplete;
    }
    /// <summary>
    /// Clears both data references before refreshing, so the owner releases the panel and pulls
    /// nothing back.
    /// </summary>
    public void Destroy()
    {
        m_Engine = null;
        m_PanelData = null;
        Refresh();
    }
    /// <summary>
    /// Handlers are removed from the current panels before RefreshSlot, because the owner returns
    /// these panels to pools for reuse by other slots; leaving them subscribed would route their
    /// events to this slot as well. Item panels get no subscriptions.
    /// </summary>
    public void Refresh()
    {
        if (RefreshSlot != null)
        {
            if (m_UIInventoryItem != null)
            {
                m_UIInventoryItem.OnExploitChange -= PanelOnExploitChange;
                m_UIInventoryItem.OnItemUse -= PanelOnItemUse;
                m_UIInventoryItem.OnRefresh -= PanelOnRefresh;
            }
            if (m_UIRepairableItem != null)
            {
                m_UIRepairableItem.OnExploitChange -= PanelOnExploitChange;
                m_UIRepairableItem.OnStartRepairing -= PanelOnStartRepairing;
                m_UIRepairableItem.OnRepairComplete -= PanelOnRepairComplete;
            }
            RefreshSlot(this);
        }
    }
    /// <summary>
    /// Repair start and completion, inventory refresh and item use all just refresh, so the owner
    /// picks the panel kind again from the engine's current state.
    /// </summary>
    private void PanelOnRepairComplete(UIRepairableItem obj)
    {
        Refresh();
    }
    private void PanelOnStartRepairing(UIRepairableItem obj)
    {
        Refresh();
    }
    /// <summary>
    /// The exploit toggle is passed up to the owner, which decides whether and where the slot
    /// moves.
    /// </summary>
    private void PanelOnExploitChange(GameObject obj)
    {
        if (ExploitChange != null)
        {
            ExploitChange(this);
        }
    }
    private void PanelOnRefresh(UIInventoryItem obj)
    {
        Refresh();
    }
    private void PanelOnItemUse(UIInventoryItem arg1, ItemPrice arg2)
    {
        Refresh();
    }
}
