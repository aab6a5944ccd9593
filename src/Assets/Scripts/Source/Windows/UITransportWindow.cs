/*
 * Runs the window where the player puts together a transport for a route contract and starts it:
 * an engine and, for train contracts, a row of wagons. OnOpened copies the Context into fields,
 * works out once which engine and wagon item types the contract allows, hooks up button and
 * TransportManager events, and leaves the first full refresh to a coroutine that runs at the end
 * of the frame. Each player action (picking, buying, dropping, auto-filling, switching between
 * engines and wagons) changes the selected engine, the wagon slots, the slot cursor and the
 * selection mode. It then raises pending-refresh flags, and Update turns those into at most one
 * rebuild per frame of the list, the slots, the contract panel and the buttons. List entries are
 * panels taken from a shared pool and handed back by PushAllPanels; StartContract checks the
 * selection, charges the price, registers the contract, spawns the transport and closes all
 * windows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using LorvoRiaUtils.Collections;
using LorvoRiaUtils.Enumerations;
using Drameren;

/// <summary>
/// Serves as an IDefaultButtonContainer through DefaultButton, which returns the start button.
/// Serves as an ITestScriptEntity through CallEvent, which lets a script press panels and buttons
/// by component id.
/// </summary>
public class UITransportWindow : UIBaseWindow, IDefaultButtonContainer
    , ITestScriptEntity
{
    /// <summary>
    /// Open argument that OnOpened reads with an "as" cast. It must carry at least one contract,
    /// because OnOpened reads ItemData from the chosen contract straight away.
    /// </summary>
    public class Context
    {
        public int m_UniqueId;

        /// <summary>
        /// When null, OnOpened uses the first entry of m_Contracts as the current contract.
        /// </summary>
        public Contract m_ActiveContract;

        public List<Contract> m_Contracts;

        public RouteLogic m_Route;

        public MineLogic m_Mine;

        public BaseQuarterLogic m_Quarter;

        /// <summary>
        /// Only the m_id of each quarter is kept; a null quarter becomes id 0 in the contract data.
        /// </summary>
        public BaseQuarterLogic m_OppositesQuarter;

        public int m_CityItemId;

        /// <summary>
        /// Passed unchanged to TransportManager.CreateTransport when the contract starts.
        /// </summary>
        public bool m_TransportStartReverse;

        /// <summary>
        /// When not null, OnOpenedCoroutine selects this engine after the first refresh, so the
        /// window opens with it already chosen.
        /// </summary>
        public TransportEngine m_SelectedEngine;
    }

    /// <summary>
    /// Decides what RefreshSelectionPanelList shows. Water contracts never leave Engines, because
    /// SelectEngine switches to Wagons only for trains.
    /// </summary>
    private enum TransportSelectionMode : int
    {
        Engines = 0,

        Wagons = 1
    }

    [UnityEngine.SerializeField]
    private UITransportSlotPanel m_TrainSlotPanel;

    [UnityEngine.SerializeField]
    private UITransportSlotPanel m_WaterSlotPanel;

    /// <summary>
    /// Fixed count of transport slots kept beside the slot panel fields.
    /// </summary>
    private const int SLOTS_COUNT = 4;

    [UnityEngine.SerializeField]
    private UIContractPanelInfoItem m_ContractPanel;

    [UnityEngine.SerializeField]
    private UIBaseButton m_CloseButton;

    [UnityEngine.SerializeField]
    private UIBaseButton m_StartButton;

    [UnityEngine.SerializeField]
    private UIBaseButton m_DropButton;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_StartButtonInactive;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_DropButtonInactive;

    [UnityEngine.SerializeField]
    private UIBaseButton m_AutoButton;

    [UnityEngine.SerializeField]
    private UIListView m_SelectionListView;

    [UnityEngine.SerializeField]
    private UIBaseButton m_ScrollLeft;

    [UnityEngine.SerializeField]
    private UIBaseButton m_ScrollRight;

    [UnityEngine.SerializeField]
    private UIBaseButton m_NextContractButton;

    [UnityEngine.SerializeField]
    private UIBaseButton m_PrevContractButton;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform TrainModeGroup;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform WaterModeGroup;

    [UnityEngine.SerializeField]
    private UITexture m_ArtBack1;

    [UnityEngine.SerializeField]
    private UITexture m_ArtBack2;

    /// <summary>
    /// Background pairs that SwitchBackground assigns to m_ArtBack1 and m_ArtBack2, picked by the
    /// contract's transport type.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.Texture m_Railway1;

    [UnityEngine.SerializeField]
    private UnityEngine.Texture m_Railway2;

    [UnityEngine.SerializeField]
    private UnityEngine.Texture m_Water1;

    [UnityEngine.SerializeField]
    private UnityEngine.Texture m_Water2;

    /// <summary>
    /// Template cloned by CreateFlyingShield for the icon that flies from a chosen panel to the
    /// current slot.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_FlyingTransportShield;

    /// <summary>
    /// Barrier opened by RefreshButtonsBlock once a train has an engine and a first wagon, and
    /// closed in every other state. Every use checks it for null first.
    /// </summary>
    [UnityEngine.SerializeField]
    private Barrier m_Shlagbaum;

    private int m_UniqueId;

    private int m_CityItemId;

    private RouteLogic m_Route;

    /// <summary>
    /// Fixed-length wagon slot list sized to the engine's WagonCountLimit, with null in each empty
    /// slot. Filled slots are packed at the front: SelectWagon fills the first null, and DropWagon
    /// shifts later wagons left. The list is empty (length 0) while no engine is selected.
    /// </summary>
    private List<TransportWagon> m_SelectedWagons = new List<TransportWagon>();

    private Contract m_CurrentContract;

    private List<Contract> m_Contracts;

    /// <summary>
    /// Item data of m_CurrentContract. It supplies the transport type and the allowed engine and
    /// wagon ids, and it changes when the player cycles contracts.
    /// </summary>
    private ContractItem m_ContractItemData;

    private MineLogic m_Mine;

    private int m_QuarterId;

    private int m_OppositeQuarterId;

    /// <summary>
    /// Computed once in OnOpened. These are the engine item types the contract and route allow, and
    /// only those for which at least one allowed wagon type fits.
    /// </summary>
    private List<TransportItem> m_AvailableEngineItems;

    /// <summary>
    /// Computed once in OnOpened: the allowed, unlocked, non-tender, non-leasehold wagon item types
    /// in ascending m_sortIndex.
    /// </summary>
    private List<WagonItem> m_AvailableWagonItems;

    private TransportEngine m_SelectedEngine;

    /// <summary>
    /// Index of the slot being edited. 0 is the engine slot and n is wagon slot n-1.
    /// CreateFlyingShield uses it as the index into m_SlotPanel.m_SlotTextures, and
    /// RefreshSelectionPanelList shows wagons only while it is no larger than WagonCountLimit.
    /// </summary>
    private int m_SlotCursor;

    private UITransportSlotPanel m_SlotPanel;

    private UIBaseButton m_enginesButton;

    private UIBaseButton m_wagonsButton;

    private EngineStartSteam m_EngineStartSteam;

    private bool m_TransportStartReverse;

    /// <summary>
    /// These four flags are set by handlers and cleared by Update, which then runs the matching
    /// refresh. Many changes within one frame therefore cost a single rebuild.
    /// </summary>
    private bool m_PendingRefreshSelectionPanelList;

    private bool m_PendingRefreshSlots;

    private bool m_PendingRefreshContractInformation;

    private bool m_PendingRefreshButtonsBlock;

    /// <summary>
    /// Pooled panel families for the selection list. Each grows on demand in its Show* method, and
    /// each is emptied by PushAllPanels, which hands the objects back to WindowsManager's
    /// CommonPanelsPool.
    /// </summary>
    private List<UIInventoryItem> m_PanelsInUse = new List<UIInventoryItem>();

    private List<UIInventoryItem> m_ItemPanels = new List<UIInventoryItem>();

    private List<UIShopItem> m_ShopPanels = new List<UIShopItem>();

    private List<UIShopItem> m_LockedPanels = new List<UIShopItem>();

    private List<UIRepairableItem> m_EngineRepairPanels = new List<UIRepairableItem>();

    private List<UIUnavailableWagon> m_UnavailableWagonPanels = new List<UIUnavailableWagon>();

    /// <summary>
    /// Single extra panels that are created afresh on each engine list rebuild. PushAllPanels
    /// destroys them instead of pooling them.
    /// </summary>
    private UnityEngine.GameObject m_ExploitableEnginePanel;

    private UnityEngine.GameObject m_AddSlotPanel;

    private TransportSelectionMode m_SelectionMode;

    /// <summary>
    /// Exposes the selection list view, for example to code that walks the visible item panels.
    /// </summary>
    public UIListView ItemsListView
    {
        get
        {
            return this.m_SelectionListView;
        }
    }

    public UIBaseButton DefaultButton
    {
        get
        {
            return this.m_StartButton;
        }
    }

    /// <summary>
    /// Order matters here. Fields must be set and the wagon items computed before the engine items,
    /// because GetAvailableEngineItems filters by them. The slot panel must be chosen before its
    /// events are subscribed.
    /// </summary>
    protected override void OnOpened(object context)
    {
        Context c = context as Context;
        this.m_UniqueId = c.m_UniqueId;
        this.m_Route = c.m_Route;
        // Example: with m_ActiveContract null and contracts [A, B], A becomes current; with
        // m_ActiveContract set to B, B becomes current.
        this.m_CurrentContract = c.m_ActiveContract == null ? c.m_Contracts.FirstOrDefault() : c.m_ActiveContract;
        this.m_ContractItemData = this.m_CurrentContract.ItemData;
        this.m_Contracts = c.m_Contracts;
        this.m_Mine = c.m_Mine;
        this.m_CityItemId = c.m_CityItemId;
        this.m_TransportStartReverse = c.m_TransportStartReverse;
        this.m_QuarterId = c.m_Quarter != null ? c.m_Quarter.m_id : 0;
        this.m_OppositeQuarterId = c.m_OppositesQuarter != null ? c.m_OppositesQuarter.m_id : 0;
        this.m_SelectedEngine = null;
        this.m_SelectedWagons = new List<TransportWagon>();
        // The wagon item list feeds the engine filter. An engine type with wagon slots counts as
        // available only if one of its m_wagonIds is among these items.
        this.m_AvailableWagonItems = this.GetAvailableWagonItems();
        this.m_AvailableEngineItems = this.GetAvailableEngineItems(this.m_AvailableWagonItems);
        // The transport type is fixed at open. Train contracts use m_TrainSlotPanel and any other
        // type uses m_WaterSlotPanel; only the matching panel stays active.
        this.m_SlotPanel = this.m_ContractItemData.m_transportType == (int)TransportType.Train ? this.m_TrainSlotPanel : this.m_WaterSlotPanel;
        this.m_TrainSlotPanel.gameObject.SetActive(this.m_ContractItemData.m_transportType == (int)TransportType.Train);
        this.m_WaterSlotPanel.gameObject.SetActive(this.m_ContractItemData.m_transportType == (int)TransportType.Water);
        this.SwitchBackground(this.m_ContractItemData.m_transportType);
        this.m_CloseButton.OnButtonClick += new System.Action<UIBaseControl>(this.OnCloseButtonClicked);
        this.m_StartButton.OnButtonClick += new System.Action<UIBaseControl>(this.OnStartButtonClicked);
        this.m_SlotPanel.OnEngineSlotClick += new System.Action<UITransportSlotPanel>(this.OnEngineSlotClicked);
        this.m_SlotPanel.OnWagonSlotClick += new System.Action<UITransportSlotPanel, int>(this.OnWagonSlotClicked);
        // Any inventory change in TransportManager triggers a list rebuild, and an unregister can
        // also drop the selection. OnClosed removes these handlers.
        TransportManager.Instance.OnEngineUnregister += new System.Action<TransportEngine>(this.HandleOnEngineUnregister);
        TransportManager.Instance.OnWagonUnregister += new System.Action<TransportWagon>(this.HandleOnWagonUnregister);
        TransportManager.Instance.OnEngineRegister += new System.Action<TransportEngine>(this.HandleOnEngineRegister);
        TransportManager.Instance.OnWagonRegister += new System.Action<TransportWagon>(this.HandleOnWagonRegister);
        // With a single contract there is nothing to cycle through, so the arrows are hidden and
        // never wired.
        if (this.m_Contracts.Count > 1)
        {
            this.m_NextContractButton.OnButtonClick += new System.Action<UIBaseControl>(this.OnNextContractButtonClicked);
            this.m_PrevContractButton.OnButtonClick += new System.Action<UIBaseControl>(this.OnPrevContractButtonClicked);
        }
        else
        {
            this.m_NextContractButton.gameObject.SetActive(false);
            this.m_PrevContractButton.gameObject.SetActive(false);
        }

        this.TrainModeGroup.gameObject.SetActive(this.m_ContractItemData.m_transportType == (int)TransportType.Train);
        this.WaterModeGroup.gameObject.SetActive(this.m_ContractItemData.m_transportType == (int)TransportType.Water);
        // Only train contracts have the engine and wagon stage buttons, Drop and Auto. They are
        // found by the child names ButtonEngines and ButtonWagons under TrainModeGroup. For water
        // contracts m_enginesButton and m_wagonsButton stay null, which SelectStageButton
        // tolerates.
        if (this.m_ContractItemData.m_transportType == (int)TransportType.Train)
        {
            this.m_DropButton.OnButtonClick += new System.Action<UIBaseControl>(this.OnDropButtonClicked);
            this.m_AutoButton.OnButtonClick += new System.Action<UIBaseControl>(this.OnAutoButtonClicked);
            this.m_enginesButton = this.TrainModeGroup.FindChild("ButtonEngines").GetComponent<UIBaseButton>();
            this.m_enginesButton.OnButtonClick += new System.Action<UIBaseControl>(this.OnEnginesButtonClicked);
            this.m_wagonsButton = this.TrainModeGroup.FindChild("ButtonWagons").GetComponent<UIBaseButton>();
            this.m_wagonsButton.OnButtonClick += new System.Action<UIBaseControl>(this.OnWagonsButtonClicked);
            // The active and inactive start buttons both move to the AnchorButtonStart child of
            // the active mode group, so they overlap wherever they are shown.
            this.m_StartButton.transform.position = this.TrainModeGroup.FindChild("AnchorButtonStart").transform.position;
            this.m_StartButtonInactive.transform.position = this.TrainModeGroup.FindChild("AnchorButtonStart").transform.position;
        }
        else
        {
            this.m_StartButton.transform.position = this.WaterModeGroup.FindChild("AnchorButtonStart").transform.position;
            this.m_StartButtonInactive.transform.position = this.WaterModeGroup.FindChild("AnchorButtonStart").transform.position;
            this.m_DropButton.gameObject.SetActive(false);
            this.m_DropButtonInactive.gameObject.SetActive(false);
            this.m_AutoButton.gameObject.SetActive(false);
        }

        this.m_ScrollLeft.OnButtonClick += new System.Action<UIBaseControl>(this.OnScrollLeft);
        this.m_ScrollRight.OnButtonClick += new System.Action<UIBaseControl>(this.OnScrollRight);
        // Sets the button state at once, with no engine selected (start inactive and lamps off for
        // trains). The list and slots wait for the coroutine.
        this.RefreshButtonsBlock();
        this.StartCoroutine(this.OnOpenedCoroutine());
        this.m_SelectionListView.SetWindow(this);
        // Sets m_disableClear on the window camera to true.
        this.m_WindowCamera.m_disableClear = true;
    }

    /// <summary>
    /// On regaining focus, all four parts are marked stale and rebuilt in the next Update, which
    /// picks up changes made while another window was on top.
    /// </summary>
    protected override void OnFocused()
    {
        base.OnFocused();

        this.m_PendingRefreshSlots = true;
        this.m_PendingRefreshButtonsBlock = true;
        this.m_PendingRefreshContractInformation = true;
        this.m_PendingRefreshSelectionPanelList = true;
    }

    /// <summary>
    /// Handles the refreshes in a fixed order: list, slots, contract, buttons. Each flag is cleared
    /// before its refresh runs, so a refresh that sets its own flag again is handled on the next
    /// frame.
    /// </summary>
    private void Update()
    {
        if (this.m_PendingRefreshSelectionPanelList)
        {
            this.m_PendingRefreshSelectionPanelList = false;
            this.RefreshSelectionPanelList();
        }

        if (this.m_PendingRefreshSlots)
        {
            this.m_PendingRefreshSlots = false;
            this.RefreshSlots();
        }

        if (this.m_PendingRefreshContractInformation)
        {
            this.m_PendingRefreshContractInformation = false;
            this.RefreshContractInformation();
        }

        if (this.m_PendingRefreshButtonsBlock)
        {
            this.m_PendingRefreshButtonsBlock = false;
            this.RefreshButtonsBlock();
        }
    }

    /// <summary>
    /// Waits for the end of the first frame before building the list, slots and contract info, then
    /// applies a preselected engine from the Context and rebuilds those three parts again.
    /// </summary>
    private IEnumerator OnOpenedCoroutine()
    {
        yield return new UnityEngine.WaitForEndOfFrame();

        this.RefreshSelectionPanelList();

        this.RefreshSlots();

        this.RefreshContractInformation();

        Context context = this.GetContext() as Context;
        if (context.m_SelectedEngine != null)
        {
            this.SelectEngine(context.m_SelectedEngine);
            this.RefreshSelectionPanelList();
            this.RefreshSlots();
            this.RefreshContractInformation();
        }
    }

    /// <summary>
    /// Unsubscribes from TransportManager. A new delegate built from the same method and target is
    /// equal to the one added, so -= removes the earlier subscription. Running coroutines are
    /// stopped.
    /// </summary>
    protected override void OnClosed()
    {
        TransportManager.Instance.OnEngineUnregister -= new System.Action<TransportEngine>(this.HandleOnEngineUnregister);
        TransportManager.Instance.OnWagonUnregister -= new System.Action<TransportWagon>(this.HandleOnWagonUnregister);
        TransportManager.Instance.OnEngineRegister -= new System.Action<TransportEngine>(this.HandleOnEngineRegister);
        TransportManager.Instance.OnWagonRegister -= new System.Action<TransportWagon>(this.HandleOnWagonRegister);
        this.StopAllCoroutines();
    }

    /// <summary>
    /// Train and Water swap in their texture pairs; Air leaves the current textures as they are.
    /// The uv rects are set in every case.
    /// </summary>
    private void SwitchBackground(int type)
    {
        if (type == (int)TransportType.Train)
        {
            this.m_ArtBack1.mainTexture = this.m_Railway1;
            this.m_ArtBack2.mainTexture = this.m_Railway2;
        }
        else if (type == (int)TransportType.Water)
        {
            this.m_ArtBack1.mainTexture = this.m_Water1;
            this.m_ArtBack2.mainTexture = this.m_Water2;
        }
        else if (type == (int)TransportType.Air)
        {
        }

        // Sets the visible part of the first background to 1020/1028 of the texture width (about
        // 0.992) and of the second to 756/774 of its height (about 0.977).
        this.m_ArtBack1.uvRect = new UnityEngine.Rect(0.0f, 0.0f, 1020.0f / 1028.0f, 1.0f);
        this.m_ArtBack2.uvRect = new UnityEngine.Rect(0.0f, 0.0f, 1.0f, 756.0f / 774.0f);
    }

    /// <summary>
    /// Rebuilds the selection list from scratch. It clears the view, returns every pooled panel,
    /// then adds panels for the current mode. Wagons mode also needs an engine and a cursor no
    /// larger than WagonCountLimit; for example, with a limit of 3, cursors 0 to 3 show wagons.
    /// </summary>
    private void RefreshSelectionPanelList()
    {
        this.m_SelectionListView.Clear();
        this.m_SelectionListView.ArrangeItems();
        this.PushAllPanels();
        if (this.m_SelectionMode == TransportSelectionMode.Engines)
        {
            this.ShowEnginePanels();
        }
        else if (this.m_SelectedEngine != null && this.m_SlotCursor <= this.m_SelectedEngine.WagonCountLimit)
        {
            this.ShowWagonPanels();
        }
        else
        {
            this.HidePanelsInUse();
            this.HideItemPanels();
            this.HideShopPanels();
            this.HideLockedPanels();
        }

        // Assigns the current scroll position back to itself so the setter runs again against the
        // rebuilt contents before the final ArrangeItems.
        this.m_SelectionListView.ScrollPosition = this.m_SelectionListView.ScrollPosition;
        this.m_SelectionListView.ArrangeItems();
    }

    /// <summary>
    /// Adds engine entries in this order: grouped usable engines, repair panels for broken ones,
    /// shop offers, the add-slot panel, the exploitable-engine panel, the selected engine and
    /// locked engine types. The selected engine is left out of the grouped list and shown only as
    /// the in-use panel.
    /// </summary>
    private void ShowEnginePanels()
    {
        List<TransportEngine> engines = this.GetAvailableEngines();

        if (this.m_SelectedEngine != null)
        {
            engines.Remove(this.m_SelectedEngine);
        }

        // The broken engines are copied into their own list before removal, so engines is not
        // changed while the Where query over it is still being read.
        List<TransportEngine> brokenEngines = new List<TransportEngine>(engines.Where((TransportEngine e) => e.Broken));
        foreach (TransportEngine engine in brokenEngines)
        {
            engines.Remove(engine);
        }

        List<InventoryItemProxy> items = TransportWindowEngineGroupBuilder.Build(engines);
        this.ShowItemPanels(items);
        this.ShowRepairPanels(brokenEngines);

        List<TransportItem> purchasableItems = this.GetPurchasableEngineItems();
        this.ShowShopPanels(purchasableItems);

        this.AddSlotPanel();

        this.AddExploitableEnginePanel();

        if (this.m_SelectedEngine != null)
        {
            this.ShowPanelsInUse(new List<IInventoryItem>()
            {
                this.m_SelectedEngine
            });
        }

        List<TransportItem> lockedItems = this.GetLockedEngineItems();
        this.ShowLockedPanels(lockedItems);
    }

    /// <summary>
    /// Offers an extra slot only when the exploit controller reports no free slots for the route's
    /// transport type. The section passed to the panel follows that type, starting from Train and
    /// overridden for Water or Air.
    /// </summary>
    private void AddSlotPanel()
    {
        TransportType type = this.GetEngineType(this.m_Route);
        if (TransportManager.Instance.ExploitController.GetFreeSlotsCount(type) == 0)
        {
            if (type == TransportType.Train || type == TransportType.Water || type == TransportType.Air)
            {
                TransportInventorySection section = TransportInventorySection.Train;
                if (type == TransportType.Water)
                {
                    section = TransportInventorySection.Water;
                }
                if (type == TransportType.Air)
                {
                    section = TransportInventorySection.Air;
                }

                UIItemPanel panel = UIItemPanel.CreatePanel(this.m_SelectionListView.gameObject);
                panel.Init(UIItemPanel.UIItemPanelType.addslot, section);
                this.m_SelectionListView.AddItem(panel.gameObject);
                // The name format gives the string "95" followed by five zeros, using the same
                // kind of prefix-plus-digits naming as the pooled panels.
                panel.gameObject.name = $"95{0:D5}";
                this.m_AddSlotPanel = panel.gameObject;
            }
        }
    }

    /// <summary>
    /// Shows at most one engine that could be put into service. A usable candidate gets an
    /// inventory panel whose use starts exploiting it. A broken candidate gets a repair panel that
    /// asks for a list rebuild when repair starts or completes.
    /// </summary>
    private void AddExploitableEnginePanel()
    {
        TransportEngine CanBeExploited = this.GetNotExploitableEngineItems();
        if (CanBeExploited != null)
        {
            if (!CanBeExploited.Broken)
            {
                UnityEngine.GameObject exploitablePanel = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
                exploitablePanel.gameObject.name = $"25{0:D5}";
                NGUITools.SetLayer(exploitablePanel, this.m_SelectionListView.gameObject.layer);
                UIInventoryItem inventoryItem = exploitablePanel.AddComponent<UIInventoryItem>();
                inventoryItem.Init(CanBeExploited, true, false, null, true);
                inventoryItem.OnItemUse += new System.Action<UIInventoryItem, ItemPrice>(this.OnExploitableItemPanelSelected);
                this.m_SelectionListView.AddItem(exploitablePanel);
                this.m_ExploitableEnginePanel = exploitablePanel;
            }
            else
            {
                UnityEngine.GameObject exploitablePanel = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
                exploitablePanel.gameObject.name = $"25{0:D5}";
                NGUITools.SetLayer(exploitablePanel, this.m_SelectionListView.gameObject.layer);
                UIRepairableItem repairableItem = exploitablePanel.AddComponent<UIRepairableItem>();
                repairableItem.Init(CanBeExploited, true, false);
                repairableItem.OnRepairComplete += (UIRepairableItem obj) => {
                    this.m_PendingRefreshSelectionPanelList = true;
                };
                repairableItem.OnStartRepairing += (UIRepairableItem obj) => {
                    this.m_PendingRefreshSelectionPanelList = true;
                };
                this.m_SelectionListView.AddItem(exploitablePanel);
                this.m_ExploitableEnginePanel = exploitablePanel;
            }
        }
    }

    /// <summary>
    /// Builds the wagon list for the selected engine: free usable wagons (grouped), the selected
    /// wagons as in-use panels, repair groups for broken wagons, shop offers for compatible types,
    /// and allowed wagon types this engine cannot pull.
    /// </summary>
    private void ShowWagonPanels()
    {
        List<TransportWagon> availableWagons = this.GetAvailableWagons(this.m_SelectedEngine);
        foreach (TransportWagon wagon in this.m_SelectedWagons)
        {
            if (wagon != null)
            {
                availableWagons.Remove(wagon);
            }
        }

        List<TransportWagon> brokenWagons = new List<TransportWagon>(availableWagons.Where((TransportWagon w) => w.Broken));
        foreach (TransportWagon wagon in brokenWagons)
        {
            availableWagons.Remove(wagon);
        }

        // Only the filled slots become in-use panels, so [A, null, null] shows a single in-use
        // entry.
        List<IInventoryItem> currentSelectedWagons = new List<IInventoryItem>();
        for (int i = 0; i < this.m_SelectedWagons.Count; i++)
        {
            if (this.m_SelectedWagons[i] != null)
            {
                currentSelectedWagons.Add(this.m_SelectedWagons[i]);
            }
        }

        this.ShowPanelsInUse(currentSelectedWagons);
        // All() is true only when every slot is filled with the same item id, so this check passes
        // only on a full train of one type. Example: limit 3 with slots [7, 7, 7] hides every
        // other free wagon of item 7; [7, 7, null] hides nothing.
        if (this.m_SelectedWagons.Count > 0 && this.m_SelectedWagons[0] != null && this.m_SelectedWagons.All(
            (TransportWagon w) => w != null && w.ItemData.m_itemId == this.m_SelectedWagons[0].ItemData.m_itemId))
        {
            for (int i = 0; i < availableWagons.Count; i++)
            {
                if (availableWagons[i].ItemData.m_itemId == this.m_SelectedWagons[0].ItemData.m_itemId)
                {
                    availableWagons.RemoveAt(i);
                    // RemoveAt shifts the later elements left, so the index steps back to check
                    // the element that moved into position i.
                    i--;
                }
            }
        }

        List<InventoryItemProxy> items = TransportWindowWagonGroupBuilder.Build(availableWagons, true);
        this.ShowItemPanels(items);

        List<RepairableItemProxy> brokenItems = RepairableItemProxy.GroupByItem(brokenWagons);
        this.ShowRepairPanels(brokenItems);

        List<WagonItem> purchasableItems = this.GetPurchasableWagonItems(this.m_SelectedEngine);
        this.ShowShopPanels(purchasableItems);

        List<WagonItem> unavailableWagons = this.GetUnavailableWagons(this.m_SelectedEngine);
        this.ShowUnavailableWagonPanels(unavailableWagons);
    }

    /// <summary>
    /// The handler tells engines from wagons by the item data type, then selects the first concrete
    /// instance behind the panel. The flying shield goes to m_SlotCursor as updated by the
    /// selection: after a wagon lands in slot 0 the cursor is 1, which is that wagon's slot
    /// texture, since texture 0 is the engine.
    /// </summary>
    private void OnItemPanelSelected(UIInventoryItem panel, ItemPrice price)
    {
        if (panel.InventoryItem.Item is TransportItem)
        {
            this.SelectEngine(this.GetEngineFromPanel(panel));
        }
        else if (panel.InventoryItem.Item is WagonItem)
        {
            this.SelectWagon(this.GetWagonFromPanel(panel));
        }

        this.CreateFlyingShield(panel.FlyShieldPosition, panel.InventoryItem.Item.m_itemId);
        this.m_PendingRefreshSelectionPanelList = true;
    }

    /// <summary>
    /// Puts the engine behind the exploitable panel into service through the exploit controller,
    /// then selects it like a normal engine panel.
    /// </summary>
    private void OnExploitableItemPanelSelected(UIInventoryItem panel, ItemPrice price)
    {
        UnityEngine.Debug.LogWarning(panel);
        if (panel.InventoryItem is TransportEngine)
        {
            UnityEngine.Debug.LogWarning("is TransportEngine");
        }

        if (panel.InventoryItem.Item is TransportItem)
        {
            TransportManager.Instance.ExploitController.StartExploiting(panel.InventoryItem as TransportEngine);
            this.SelectEngine(this.GetEngineFromPanel(panel));
        }

        this.CreateFlyingShield(panel.FlyShieldPosition, panel.InventoryItem.Item.m_itemId);
        this.m_PendingRefreshSelectionPanelList = true;
    }

    /// <summary>
    /// Clicking the in-use engine clears the whole selection and returns to engine mode; the wagon
    /// list becomes empty (length 0). Clicking an in-use wagon removes only that wagon and packs
    /// the slots. Both cases rebuild all four parts.
    /// </summary>
    private void OnItemInUsePanelSelected(UIInventoryItem panel, ItemPrice price)
    {
        if (panel.InventoryItem is TransportEngine)
        {
            this.m_SelectedWagons.Clear();
            this.m_SelectedEngine = null;
            this.m_SelectionMode = TransportSelectionMode.Engines;
        }
        else if (panel.InventoryItem is TransportWagon)
        {
            this.DropWagon(panel.InventoryItem as TransportWagon);
        }

        this.m_PendingRefreshSlots = true;
        this.m_PendingRefreshButtonsBlock = true;
        this.m_PendingRefreshContractInformation = true;
        this.m_PendingRefreshSelectionPanelList = true;
    }

    /// <summary>
    /// Clones the shield in the source panel's parent at the source's local position, then
    /// reparents it under the slot textures' parent. Reparenting through the transform.parent
    /// setter keeps the world position, so the tween starts where the panel was and ends at the
    /// cursor slot. The scale is 16*16 = 256 on x and y.
    /// </summary>
    private void CreateFlyingShield(UnityEngine.Transform position, int itemId)
    {
        UnityEngine.Vector3 oldPos = position.localPosition;
        UnityEngine.GameObject flyingShield = Tools.Instantiate(this.m_FlyingTransportShield, position.parent.gameObject);
        flyingShield.transform.localPosition = oldPos;
        flyingShield.transform.parent = this.m_SlotPanel.m_SlotTextures[this.m_SlotCursor].transform.parent;
        oldPos = flyingShield.transform.localPosition;
        flyingShield.GetComponent<UIBaseImage>().TextureId = itemId;
        flyingShield.transform.localScale = new UnityEngine.Vector3(16.0f * 16.0f, 16.0f * 16.0f, 1.0f);

        TweenPosition tween = flyingShield.GetComponent<TweenPosition>();
        tween.from = flyingShield.transform.localPosition;
        tween.to = this.m_SlotPanel.m_SlotTextures[this.m_SlotCursor].transform.localPosition;
        tween.onFinished = new UITweener.OnFinished(this.OnFlyingShieldEnd);
    }

    /// <summary>
    /// Called when the tween finishes. It destroys the shield and refreshes the slots and contract
    /// info, so the slot picture changes when the shield arrives rather than when it was clicked.
    /// </summary>
    private void OnFlyingShieldEnd(UITweener tween)
    {
        UnityEngine.Object.Destroy(tween.gameObject);
        this.m_PendingRefreshSlots = true;
        this.m_PendingRefreshContractInformation = true;
    }

    /// <summary>
    /// After a purchase, the first free, non-broken instance of the bought item type is selected.
    /// Wagons are searched among those compatible with the selected engine. If no such instance
    /// exists yet, SelectEngine and SelectWagon ignore the null, but the shield still flies.
    /// </summary>
    private void OnItemPurchased(UIShopItem panel, ItemPrice price)
    {
        if (panel.ItemData is TransportItem)
        {
            this.SelectEngine(this.GetAvailableEngines().FirstOrDefault(e => e.ItemData == panel.ItemData && !e.Broken && !e.Occupied));
        }
        else if (panel.ItemData is WagonItem)
        {
            this.SelectWagon(this.GetAvailableWagons(this.m_SelectedEngine).FirstOrDefault(w => w.ItemData == panel.ItemData && !w.Broken && !w.Occupied));
        }

        this.CreateFlyingShield(panel.m_FlyShieldPosition, panel.ItemData.m_itemId);
        this.m_PendingRefreshSelectionPanelList = true;
    }

    /// <summary>
    /// When a wagon that is not leasehold is unregistered, the whole selection is dropped. A
    /// leasehold wagon only triggers a list rebuild.
    /// </summary>
    private void HandleOnWagonUnregister(TransportWagon wagon)
    {
        if (!wagon.ItemData.m_Leasehold)
        {
            this.DropAll();
        }

        this.m_PendingRefreshSelectionPanelList = true;
    }

    /// <summary>
    /// Follows the same rule as HandleOnWagonUnregister: a non-leasehold engine unregister drops
    /// the selection, and every unregister rebuilds the list.
    /// </summary>
    private void HandleOnEngineUnregister(TransportEngine engine)
    {
        if (!engine.ItemData.m_Leasehold)
        {
            this.DropAll();
        }

        this.m_PendingRefreshSelectionPanelList = true;
    }

    /// <summary>
    /// Newly registered wagons or engines can change availability, so only the list is rebuilt and
    /// the selection is kept.
    /// </summary>
    private void HandleOnWagonRegister(TransportWagon wagon)
    {
        this.m_PendingRefreshSelectionPanelList = true;
    }
    
    private void HandleOnEngineRegister(TransportEngine engine)
    {
        this.m_PendingRefreshSelectionPanelList = true;
    }

    /// <summary>
    /// A null engine is ignored. Otherwise it allocates one null slot per WagonCountLimit, resets
    /// the cursor to the engine slot, and for trains switches to wagon mode. It also replaces any
    /// steam effect with the engine's own effect. Slots and list are not refreshed here; callers
    /// raise those flags or rely on the flying shield finishing.
    /// </summary>
    private void SelectEngine(TransportEngine engine)
    {
        if (engine != null)
        {
            this.m_SelectedEngine = engine;
            this.m_SelectedWagons = new List<TransportWagon>(new TransportWagon[this.m_SelectedEngine.WagonCountLimit]);

            if (this.m_SelectedWagons.Count > 0)
            {
                this.m_SlotCursor = 1;
            }

            if (this.m_ContractItemData.m_transportType == (int)TransportType.Train)
            {
                SoundManager.Instance.PlaySound("sfx_002");
            }
            else
            {
                SoundManager.Instance.PlaySound("sfx_003");
            }

            this.m_SlotCursor = 0;
            if (this.m_ContractItemData.m_transportType == (int)TransportType.Train)
            {
                this.m_SelectionMode = TransportSelectionMode.Wagons;
            }
            else
            {
                this.m_SelectionMode = TransportSelectionMode.Engines;
            }

            if (this.m_EngineStartSteam != null)
            {
                UnityEngine.Object.Destroy(this.m_EngineStartSteam.gameObject);
            }

            // The prefab path ends in the item id padded to six digits, so item 123 loads
            // Prefabs/EnginesStartSteam/Steam000123. If no prefab is found, the old effect stays
            // destroyed and no new one is created.
            UnityEngine.GameObject steamPrefab = DynamicContentProvider.Load("Prefabs/EnginesStartSteam/Steam" + engine.ItemData.m_itemId.ToString("D6")) as UnityEngine.GameObject;
            if (steamPrefab != null)
            {
                this.m_EngineStartSteam = (UnityEngine.Object.Instantiate(steamPrefab) as UnityEngine.GameObject).GetComponent<EngineStartSteam>();
                // The effect is attached to the train slot panel at the engine slot's local
                // position.
                this.m_EngineStartSteam.transform.parent = this.m_TrainSlotPanel.transform;
                this.m_EngineStartSteam.transform.localPosition = this.m_TrainSlotPanel.m_SlotTextures[0].transform.localPosition;
            }

            this.m_PendingRefreshButtonsBlock = true;
            this.m_PendingRefreshContractInformation = true;
        }
    }

    /// <summary>
    /// Needs a selected engine and a non-null wagon. It fills the first empty slot, or, on a full
    /// train, replaces the last wagon whose item id differs. Example: [A, B, null] puts the wagon
    /// in slot 2 and sets the cursor to 3. [A, A, B] with another A replaces slot 2, giving [A, A,
    /// A]. On a full train of one type nothing changes, but the sound still plays.
    /// </summary>
    private void SelectWagon(TransportWagon wagon)
    {
        if (this.m_SelectedEngine != null && wagon != null)
        {
            int freeSlotIndex = -1;
            for (int i = 0; i < this.m_SelectedWagons.Count; i++)
            {
                if (this.m_SelectedWagons[i] == null)
                {
                    this.m_SelectedWagons[i] = wagon;
                    freeSlotIndex = i;
                    break;
                }
            }

            if (freeSlotIndex == -1)
            {
                for (int i = this.m_SelectedWagons.Count - 1; i >= 0; i--)
                {
                    if (this.m_SelectedWagons[i].ItemData.m_itemId != wagon.ItemData.m_itemId)
                    {
                        this.m_SelectedWagons[i] = wagon;
                        freeSlotIndex = i;
                        break;
                    }
                }
            }

            if (freeSlotIndex != -1)
            {
                this.m_SlotCursor = freeSlotIndex + 1;
            }

            SoundManager.Instance.PlaySound("sfx_001");
            this.m_PendingRefreshButtonsBlock = true;
            this.m_PendingRefreshContractInformation = true;
        }
    }

    /// <summary>
    /// The left and right arrows map to ScrollUp and ScrollDown of the list view.
    /// </summary>
    private void OnScrollLeft(UIBaseControl obj)
    {
        this.m_SelectionListView.ScrollUp();
    }

    private void OnScrollRight(UIBaseControl obj)
    {
        this.m_SelectionListView.ScrollDown();
    }

    private void OnDropButtonClicked(UIBaseControl obj)
    {
        this.DropAll();
    }

    /// <summary>
    /// Does nothing unless an engine is selected. Otherwise it empties the wagon list, clears the
    /// engine, removes the steam effect, closes the barrier, returns to engine mode and marks
    /// everything for rebuild.
    /// </summary>
    private void DropAll()
    {
        if (this.m_SelectedEngine != null)
        {
            this.m_SelectedWagons.Clear();
            this.m_SelectedEngine = null;

            if (this.m_EngineStartSteam != null)
            {
                UnityEngine.Object.Destroy(this.m_EngineStartSteam.gameObject);
            }

            if (this.m_Shlagbaum != null)
            {
                this.m_Shlagbaum.Close();
            }

            this.m_SelectionMode = TransportSelectionMode.Engines;
            this.m_PendingRefreshButtonsBlock = true;
            this.m_PendingRefreshSelectionPanelList = true;
            this.m_PendingRefreshSlots = true;
            this.m_PendingRefreshContractInformation = true;
        }
    }

    /// <summary>
    /// Replaces any selection with the non-broken engine of highest PlayerLevel. LINQ ordering is
    /// stable, so ties keep the m_sortIndex order from GetAvailableEngines. For trains it then
    /// fills slots with the compatible, non-broken wagons of highest m_sortIndex. The cursor ends
    /// just after the last wagon it placed.
    /// </summary>
    private void OnAutoButtonClicked(UIBaseControl obj)
    {
        if (this.m_SelectedEngine != null)
        {
            this.m_SelectedWagons.Clear();
            this.m_SelectedEngine = null;
            this.m_SlotCursor = 0;
            this.m_PendingRefreshContractInformation = true;
        }

        List<TransportEngine> availableEngines = this.GetAvailableEngines().OrderByDescending((TransportEngine e) => e.ItemData.PlayerLevel).ToList();
        List<TransportEngine> brokenEngines = new List<TransportEngine>(availableEngines.Where((TransportEngine e) => e.Broken));
        foreach (TransportEngine engine in brokenEngines)
        {
            availableEngines.Remove(engine);
        }

        if (availableEngines.Count > 0)
        {
            TransportEngine engine = availableEngines.First();
            this.m_SlotCursor = 0;
            this.m_SelectedEngine = engine;
            // Allocates the slots directly rather than through SelectEngine, so the selection mode
            // and the steam effect are not changed here.
            this.m_SelectedWagons = new List<TransportWagon>(new TransportWagon[this.m_SelectedEngine.WagonCountLimit]);

            if (this.m_ContractItemData.m_transportType == (int)TransportType.Train && this.m_SelectedWagons.Count > 0)
            {
                List<TransportWagon> availableWagons = this.GetAvailableWagons(this.m_SelectedEngine)
                    .OrderByDescending((TransportWagon w) => w.ItemData.m_sortIndex).ToList();
                List<TransportWagon> brokenWagons = new List<TransportWagon>(availableWagons.Where((TransportWagon w) => w.Broken));
                foreach (TransportWagon wagon in brokenWagons)
                {
                    availableWagons.Remove(wagon);
                }

                // Each pass advances the cursor and fills the slot before it. Example: limit 3
                // with 5 wagons fills slots 0 to 2 with the top three and leaves the cursor at 3.
                // With 2 wagons it fills slots 0 and 1 and stops at cursor 2.
                while (this.m_SlotCursor < this.m_SelectedEngine.WagonCountLimit && this.m_SlotCursor < availableWagons.Count)
                {
                    this.m_SlotCursor++;
                    if (availableWagons[this.m_SlotCursor - 1] != null)
                    {
                        this.m_SelectedWagons[this.m_SlotCursor - 1] = availableWagons[this.m_SlotCursor - 1];
                    }
                    else
                    {
                        break;
                    }
                }

                // With no usable wagons the cursor points at the first wagon slot and the player
                // is told no wagons are available.
                if (availableWagons.Count == 0)
                {
                    this.m_SlotCursor = 1;
                    UiUtility.ShowMessageLocalized("no_available_wagons");
                }

                SoundManager.Instance.PlaySound("sfx_002");
            }
            else
            {
                UiUtility.ShowMessageLocalized("no_available_wagons");
            }
        }
        else
        {
            UiUtility.ShowMessageLocalized("no_available_transport");
            this.m_SlotCursor = 0;
        }

        this.m_PendingRefreshButtonsBlock = true;
        this.m_PendingRefreshSelectionPanelList = true;
        this.m_PendingRefreshSlots = true;
        this.m_PendingRefreshContractInformation = true;
    }

    /// <summary>
    /// Empties every wagon slot but keeps the slot count. It dereferences m_SelectedEngine. Both
    /// callers guard on a non-empty wagon list, and in this class the list is non-empty only while
    /// an engine is selected.
    /// </summary>
    private void DropWagonSelection()
    {
        this.m_SelectedWagons = new List<TransportWagon>(new TransportWagon[this.m_SelectedEngine.WagonCountLimit]);
    }

    /// <summary>
    /// Removes one wagon and packs the later ones forward so filled slots stay contiguous, then
    /// points the cursor at the first empty slot. Example: [A, B, C] dropping A gives [B, C, null]
    /// with the cursor at 3. [A, B, null] dropping A stops the shift at the first null, giving [B,
    /// null, null] with the cursor at 2.
    /// </summary>
    private void DropWagon(TransportWagon wagon)
    {
        if (this.m_SelectedEngine == null)
        {
            return;
        }

        int idx = 0;
        // A wagon not found in any slot leaves the list and cursor unchanged.
        while (this.m_SelectedWagons[idx] != wagon)
        {
            idx++;
            if (idx == this.m_SelectedWagons.Count)
            {
                return;
            }
        }

        for (; idx < this.m_SelectedWagons.Count - 1; ++idx)
        {
            this.m_SelectedWagons[idx] = this.m_SelectedWagons[idx + 1];

            if (this.m_SelectedWagons[idx] == null)
            {
                break;
            }
        }

        this.m_SelectedWagons[idx] = null;
        this.m_SlotCursor = idx + 1;
    }

    /// <summary>
    /// Going back to engine mode empties the wagons but keeps the engine. The buttons are refreshed
    /// at once and the other parts on the next Update.
    /// </summary>
    private void OnEnginesButtonClicked(UIBaseControl obj)
    {
        if (this.m_SelectionMode != TransportSelectionMode.Engines)
        {
            this.m_SelectionMode = TransportSelectionMode.Engines;
            if (this.m_SelectedWagons.Count > 0)
            {
                this.DropWagonSelection();
                this.RefreshButtonsBlock();
            }

            this.m_PendingRefreshSelectionPanelList = true;
            this.m_PendingRefreshSlots = true;
            this.m_PendingRefreshContractInformation = true;
        }
    }

    /// <summary>
    /// Wagon mode can only be entered with an engine selected. The contract panel is not marked
    /// stale, since the selection does not change.
    /// </summary>
    private void OnWagonsButtonClicked(UIBaseControl obj)
    {
        if (this.m_SelectedEngine != null && this.m_SelectionMode != TransportSelectionMode.Wagons)
        {
            this.m_SelectionMode = TransportSelectionMode.Wagons;
            this.m_PendingRefreshButtonsBlock = true;
            this.m_PendingRefreshSelectionPanelList = true;
            this.m_PendingRefreshSlots = true;
        }
    }

    /// <summary>
    /// Restyles a stage button through its Label and SpriteLabelBase children. A null button is
    /// skipped, which covers water contracts where the stage buttons are never looked up.
    /// </summary>
    private void SelectStageButton(UIBaseButton button, bool select)
    {
        if (button == null)
        {
            return;
        }
        
        if (select)
        {
            button.transform.FindChild("Label").GetComponent<UILabel>().color = UnityEngine.Color.white;
            button.transform.FindChild("Label").GetComponent<UILabel>().effectStyle = UILabel.Effect.Shadow;
            button.transform.FindChild("SpriteLabelBase").GetComponent<UISprite>().spriteName = "train_stage_selected";
        }
        else
        {
            // Color built from byte channel values divided by 255, paired with no text effect for
            // the unselected look.
            button.transform.FindChild("Label").GetComponent<UILabel>().color = new UnityEngine.Color(58.0f / 255.0f, 44.0f / 255.0f, 24.0f / 255.0f);
            button.transform.FindChild("Label").GetComponent<UILabel>().effectStyle = UILabel.Effect.None;
            button.transform.FindChild("SpriteLabelBase").GetComponent<UISprite>().spriteName = "train_stage_unselected";
        }
    }

    /// <summary>
    /// Sets buttons, lamps, steam and barrier from the current selection. For a train with an
    /// engine, Start is enabled only once wagon slot 0 is filled; slots fill from the front, so
    /// that means at least one wagon. For other transport types an engine alone enables Start. With
    /// no engine, Start is inactive and any steam stops.
    /// </summary>
    private void RefreshButtonsBlock()
    {
        if (this.m_SelectedEngine != null)
        {
            if (this.m_ContractItemData.m_transportType == (int)TransportType.Train)
            {
                this.m_DropButton.gameObject.SetActive(true);
                this.m_DropButtonInactive.gameObject.SetActive(false);

                this.m_enginesButton.transform.FindChild("SpriteLamp").GetComponent<UISprite>().spriteName = "lamp_green";
                // Reads slot 0 directly. With a train engine selected the list holds one entry per
                // WagonCountLimit slot.
                if (this.m_SelectedWagons[0] != null)
                {
                    this.m_StartButton.gameObject.SetActive(true);
                    if (this.m_EngineStartSteam != null)
                    {
                        this.m_EngineStartSteam.StartSteam();
                    }

                    if (this.m_Shlagbaum != null)
                    {
                        this.m_Shlagbaum.Open();
                    }

                    this.m_StartButtonInactive.gameObject.SetActive(false);
                    this.m_wagonsButton.transform.FindChild("SpriteLamp").GetComponent<UISprite>().spriteName = "lamp_green";
                }
                else
                {
                    if (this.m_EngineStartSteam != null)
                    {
                        this.m_EngineStartSteam.StopSteam();
                    }

                    if (this.m_Shlagbaum != null)
                    {
                        this.m_Shlagbaum.Close();
                    }

                    this.m_StartButton.gameObject.SetActive(false);
                    this.m_StartButtonInactive.gameObject.SetActive(true);
                    this.m_wagonsButton.transform.FindChild("SpriteLamp").GetComponent<UISprite>().spriteName = "lamp_off";
                }
            }
            else
            {
                if (this.m_EngineStartSteam != null)
                {
                    this.m_EngineStartSteam.StopSteam();
                }

                if (this.m_Shlagbaum != null)
                {
                    this.m_Shlagbaum.Close();
                }

                this.m_StartButton.gameObject.SetActive(true);
                this.m_StartButtonInactive.gameObject.SetActive(false);
            }
        }
        else
        {
            if (this.m_ContractItemData.m_transportType == (int)TransportType.Train)
            {
                this.m_enginesButton.transform.FindChild("SpriteLamp").GetComponent<UISprite>().spriteName = "lamp_off";
                this.m_wagonsButton.transform.FindChild("SpriteLamp").GetComponent<UISprite>().spriteName = "lamp_off";
                this.m_DropButton.gameObject.SetActive(false);
                this.m_DropButtonInactive.gameObject.SetActive(true);
            }

            if (this.m_EngineStartSteam != null)
            {
                this.m_EngineStartSteam.StopSteam();
            }

            if (this.m_Shlagbaum != null)
            {
                this.m_Shlagbaum.Close();
            }

            this.m_StartButton.gameObject.SetActive(false);
            this.m_StartButtonInactive.gameObject.SetActive(true);
        }

        // Highlights the stage button for the current mode and dims the other. For water both are
        // null and skipped.
        if (this.m_SelectionMode == TransportSelectionMode.Engines)
        {
            this.SelectStageButton(this.m_enginesButton, true);
            this.SelectStageButton(this.m_wagonsButton, false);
        }
        else
        {
            this.SelectStageButton(this.m_enginesButton, false);
            this.SelectStageButton(this.m_wagonsButton, true);
        }
    }

    /// <summary>
    /// Passes the engine, which may be null, and all slots including nulls to the active slot
    /// panel, which draws them.
    /// </summary>
    private void RefreshSlots()
    {
        if (this.m_SlotPanel != null)
        {
            this.m_SlotPanel.Display(this.m_SelectedEngine, this.m_SelectedWagons);
        }
    }

    /// <summary>
    /// Clicking the engine slot moves the cursor there and empties the wagons but keeps the engine.
    /// Clicking it while the cursor is already 0 does nothing.
    /// </summary>
    private void OnEngineSlotClicked(UITransportSlotPanel obj)
    {
        if (this.m_SlotCursor != 0)
        {
            this.m_SlotCursor = 0;
            if (this.m_SelectedWagons.Count > 0)
            {
                this.DropWagonSelection();
            }

            this.m_PendingRefreshButtonsBlock = true;
            this.m_PendingRefreshSelectionPanelList = true;
            this.m_PendingRefreshSlots = true;
            this.m_PendingRefreshContractInformation = true;
        }
    }

    /// <summary>
    /// Moves the cursor to the clicked wagon slot only if every slot before it is filled, matching
    /// the front-packed slots. Example: with [A, null, null], index 1 sets the cursor to 2, while
    /// index 2 is ignored because slot 1 is empty.
    /// </summary>
    private void OnWagonSlotClicked(UITransportSlotPanel panel, int wagonIndex)
    {
        if (wagonIndex < this.m_SelectedWagons.Count && this.m_SlotCursor != wagonIndex + 1)
        {
            if (wagonIndex > 0 && this.m_SelectedWagons[wagonIndex - 1] == null)
            {
                return;
            }

            this.m_SlotCursor = wagonIndex + 1;
            this.m_PendingRefreshButtonsBlock = true;
            this.m_PendingRefreshSelectionPanelList = true;
            this.m_PendingRefreshSlots = true;
        }
    }

    /// <summary>
    /// Cycles forward through the contracts, wrapping from the last to the first. With [A, B, C], C
    /// goes to A and A goes to B. Only the contract panel is refreshed; the slot panel, backgrounds
    /// and item lists chosen in OnOpened stay as they are.
    /// </summary>
    private void OnNextContractButtonClicked(UIBaseControl obj)
    {
        this.m_CurrentContract = this.m_CurrentContract == this.m_Contracts.Last() ? this.m_Contracts.First() : this.m_Contracts[this.m_Contracts.IndexOf(this.m_CurrentContract) + 1];
        this.m_ContractItemData = this.m_CurrentContract.ItemData;
        this.m_PendingRefreshContractInformation = true;
    }

    /// <summary>
    /// Cycles backward, wrapping from the first contract to the last: with [A, B, C], A goes to C
    /// and C goes to B.
    /// </summary>
    private void OnPrevContractButtonClicked(UIBaseControl obj)
    {
        this.m_CurrentContract = this.m_CurrentContract == this.m_Contracts.First() ? this.m_Contracts.Last() : this.m_Contracts[this.m_Contracts.IndexOf(this.m_CurrentContract) - 1];
        this.m_ContractItemData = this.m_CurrentContract.ItemData;
        this.m_PendingRefreshContractInformation = true;
    }

    private void OnStartButtonClicked(UIBaseControl obj)
    {
        this.StartContract();
    }

    /// <summary>
    /// Leaves without effect if there is no engine, if a train has no wagons, if the route is
    /// occupied, or if a contract or transport already exists for m_UniqueId. Otherwise it charges
    /// the start price, registers and runs the contract, spawns the transport and closes the UI.
    /// Since it passes itself to CheckWithdraw as a callback, every later run repeats all these
    /// checks.
    /// </summary>
    private void StartContract()
    {
        if (this.m_SelectedEngine == null)
        {
            return;
        }

        // Only filled slots are passed to CreateTransport; the contract data built below receives
        // the full slot list.
        List<TransportWagon> notNullWagons = new List<TransportWagon>(this.m_SelectedWagons.Where(item => item != null));
        if (this.m_SelectedEngine.Type == TransportType.Train && notNullWagons.Count == 0)
        {
            return;
        }

        if (this.m_Route.Occupied)
        {
            return;
        }

        if (ContractManager.Instance.GetContract(this.m_UniqueId) != null)
        {
            return;
        }

        if (TransportManager.Instance.GetTransport(this.m_UniqueId) != null)
        {
            return;
        }

        Contract contract = new Contract(this.CreateContractData());
        Pay startPrice = contract.GetStartPrice();
        Pay payForExecute;
        Pay payForExecuteRemaining;
        // When the route's tail node is a mine, the start price is split into a part withdrawn
        // from that mine's storage and a remainder the player pays. Without a mine the player pays
        // it all.
        MineLogic mineLogic = this.m_Route.TailNode as MineLogic;
        if (mineLogic != null)
        {
            ContractExecuteUtility.SeparateExecutePay(startPrice, mineLogic.Storage, out payForExecute, out payForExecuteRemaining);
        }
        else
        {
            payForExecute = Pay.Empty;
            payForExecuteRemaining = startPrice;
        }

        // Only the player's share is checked. A false result stops the start before anything is
        // withdrawn from the mine or the player.
        if (!Drameren.Tools.CheckWithdraw(payForExecuteRemaining, "shop_purpose_create_contract", this.m_ContractItemData.m_itemNameKey, () => this.StartContract()))
        {
            return;
        }

        if (mineLogic != null)
        {
            mineLogic.Storage.Withdraw(payForExecute);
        }

        // The purchased real money is sampled before and after the withdrawal. The absolute
        // difference tells statistics how much of it this start used.
        int realMoneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Drameren.Tools.Withdraw(payForExecuteRemaining, GameTransactionContextType.contract, this.m_ContractItemData.m_itemId);
        StatisticsManager.Instance.ReportContractStart(this.m_ContractItemData.m_itemId, payForExecuteRemaining, UnityEngine.Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - realMoneyBefore));

        ContractManager.Instance.RegisterContract(contract);
        contract.Execute();
        // The contract is registered and executed before the transport is created, and the same
        // contract object is handed to the transport.
        TransportView newTransport = TransportManager.Instance.CreateTransport(this.m_UniqueId, this.m_SelectedEngine, notNullWagons, this.m_Route, contract, this.m_TransportStartReverse);

        // The mine is charged the fixed reward amount: game money by default, or the first reward
        // item's amount when it is positive. Example: a reward of 100 money plus items [5 units]
        // consumes 5; with no items or a zero first amount it consumes 100.
        if (this.m_Mine != null)
        {
            Pay pay = contract.GetFixedReward();
            int amount = pay.m_GameMoney;
            if (pay.m_Items != null)
            {
                ItemPrice item = pay.m_Items.FirstOrDefault();
                if (item != null && item.m_Amount > 0)
                {
                    amount = item.m_Amount;
                }
            }

            this.m_Mine.ConsumeResource(amount);
        }

        if (this.m_ContractItemData.m_transportType == (int)TransportType.Train)
        {
            SoundManager.Instance.PlaySound("sfx_008");
        }
        else
        {
            SoundManager.Instance.PlaySound("sfx_007");
        }

        // Panels go back to the pool before this window and every other window close, then the
        // city screen is hidden.
        this.PushAllPanels();
        this.Close();
        WindowsManager.Instance.CloseAllWindows();
        GameManager.Instance.HideCityScreen();

        // When the new transport has a first segment, the map camera is focused on it.
        if (newTransport != null && newTransport.Segments[0] != null)
        {
            GameManager.Instance.m_MapCamera.StartFocusing(newTransport.Segments[0].transform, UnityEngine.Vector3.zero, 0.5f, 5.0f, true, true);
        }
    }

    /// <summary>
    /// Returns the pooled panels before closing, so a window closed this way leaves none behind in
    /// its list.
    /// </summary>
    private void OnCloseButtonClicked(UIBaseControl obj)
    {
        this.PushAllPanels();
        this.Close();
    }

    /// <summary>
    /// Builds new contract data from the current selection on every read.
    /// </summary>
    public ContractData GetContractData
    {
        get { return this.CreateContractData(); }
    }

    /// <summary>
    /// Wraps the current fields, including the wagon list with its null slots, and sets the two
    /// quarter ids (0 when no quarter was given).
    /// </summary>
    private ContractData CreateContractData()
    {
        return new ContractData(this.m_UniqueId, this.m_Route, this.m_ContractItemData, this.m_CityItemId, this.m_SelectedEngine, this.m_SelectedWagons, this.m_Mine) {m_CityQuarterId = this.m_QuarterId, m_SecondCityQuarterId = this.m_OppositeQuarterId};
    }

    /// <summary>
    /// Builds a throwaway Contract from the current selection only to display it. hasEngine tells
    /// the panel whether an engine has been chosen yet.
    /// </summary>
    private void RefreshContractInformation()
    {
        if (this.m_ContractPanel != null)
        {
            Contract contract = new Contract(this.CreateContractData());
            bool hasEngine = (this.m_SelectedEngine != null);
            this.m_ContractPanel.DisplayData(contract, hasEngine);
        }
    }

    /// <summary>
    /// Maps route subclasses to transport types: TrainRouteLogic to Train, WaterRouteLogic to
    /// Water, and any other route to Air.
    /// </summary>
    private TransportType GetEngineType(RouteLogic route)
    {
        TransportType type = TransportType.Water;
        if (route is TrainRouteLogic)
        {
            type = TransportType.Train;
        }
        else if (route is WaterRouteLogic)
        {
            type = TransportType.Water;
        }
        else
        {
            type = TransportType.Air;
        }

        return type;
    }

    /// <summary>
    /// Keeps engine item types that are not leasehold, match the route's transport type, are
    /// unlocked and available, and are listed in the contract. An engine with WagonCountLimit 0
    /// passes the wagon test outright. Otherwise one of its m_wagonIds must match an item in
    /// wagonItemsFilter; for example, an engine pulling wagon ids [4, 9] passes if item 9 is an
    /// allowed wagon. Results come back in ascending m_sortIndex.
    /// </summary>
    private List<TransportItem> GetAvailableEngineItems(IEnumerable<WagonItem> wagonItemsFilter)
    {
        IEnumerable<TransportItem> allEngines = PrefabData<ItemManager>.Instance.GetItems<TransportItem>(true);
        TransportType engineType = this.GetEngineType(this.m_Route);

        List<TransportItem> availableItems = new List<TransportItem>(
            allEngines.Where(
                (TransportItem e)
                => !e.m_Leasehold
                        && e.m_transportType == engineType
                        && e.CheckUnlock(null)
                        && e.IsAvailable()
                        && this.m_ContractItemData.m_transportIds.Any((int itemId) => itemId == e.m_itemId)
                        && (e.m_WagonCountLimit == 0 || wagonItemsFilter.Any(item => e.m_wagonIds.Any(wagonId => wagonId == item.m_itemId)))).OrderBy(e => e.m_sortIndex));

        return availableItems;
    }

    /// <summary>
    /// Tender wagons are excluded, as are leasehold, locked or unavailable ones and ids the
    /// contract does not list.
    /// </summary>
    private List<WagonItem> GetAvailableWagonItems()
    {
        IEnumerable<WagonItem> allWagons = PrefabData<ItemManager>.Instance.GetItems<WagonItem>(true);
        List<WagonItem> availableItems = new List<WagonItem>(
            allWagons.Where(
                (WagonItem w) =>
                        !w.m_Leasehold && w.CheckUnlock(null) &&
                        w.IsAvailable() && this.m_ContractItemData.m_wagonIds.Any(
                            (int itemId) => itemId == w.m_itemId) &&
                        !w.m_isTender).OrderBy(e => e.m_sortIndex));

        availableItems.Sort((WagonItem x, WagonItem y) => x.m_sortIndex - y.m_sortIndex);
        return availableItems;
    }

    /// <summary>
    /// Returns live engine instances that are not occupied, are exploitable and belong to an
    /// allowed item type, in ascending m_sortIndex. Broken engines are included, and callers
    /// separate them out.
    /// </summary>
    private List<TransportEngine> GetAvailableEngines()
    {
        List<TransportEngine> list = new List<TransportEngine>();
        list = TransportManager.Instance.Engines.Where(
                    (TransportEngine e) =>
                            !e.Occupied &&
                            e.Exploitable &&
                            this.m_AvailableEngineItems.Any(
                                (TransportItem item) => item.m_itemId == e.ItemData.m_itemId)).OrderBy(e => e.ItemData.m_sortIndex).ToList();
        return list;
    }

    /// <summary>
    /// Returns free wagon instances of allowed types that engineFilter can pull and that are not
    /// already in a slot, in ascending m_sortIndex. engineFilter is dereferenced, so it must not be
    /// null. Broken wagons are included.
    /// </summary>
    private List<TransportWagon> GetAvailableWagons(TransportEngine engineFilter)
    {
        List<TransportWagon> availableWagons = new List<TransportWagon>(
            TransportManager.Instance.Wagons.Where(
                (TransportWagon w)
                => !w.Occupied
                 && this.m_AvailableWagonItems.Any(
                        (WagonItem item) => item.m_itemId == w.ItemData.m_itemId)
                 && engineFilter.CompatibelWagonIds.Any(
                        (int wagonId) => wagonId == w.ItemData.m_itemId)
                 && !this.m_SelectedWagons.Any(
                        (TransportWagon sw) => sw == w)).OrderBy(w => w.ItemData.m_sortIndex));
        availableWagons.Sort((TransportWagon x, TransportWagon y) => x.ItemData.m_sortIndex - y.ItemData.m_sortIndex);

        return availableWagons;
    }

    /// <summary>
    /// Offers an allowed, visible engine type in the shop only when the player has no usable,
    /// non-broken instance of it. With no free exploit slots, only types with m_SlotSize 0 are
    /// offered. Example: one free slot offers every missing type; zero free slots offers only the
    /// zero-size ones.
    /// </summary>
    private List<TransportItem> GetPurchasableEngineItems()
    {
        List<TransportItem> purchasableItems = new List<TransportItem>();
        List<TransportEngine> availableEngines = this.GetAvailableEngines();

        TransportType engineType = this.GetEngineType(this.m_Route);
        int free_slots = TransportManager.Instance.ExploitController.GetFreeSlotsCount(engineType);

        foreach (TransportItem item in this.m_AvailableEngineItems)
        {
            if (item.m_InventoryHide || item.m_ShopHide)
            {
                continue;
            }
            
            TransportEngine existingEngine = availableEngines.FirstOrDefault((TransportEngine e) => e.ItemData.m_itemId == item.m_itemId && !e.Broken);
            if (existingEngine == null)
            {
                if (free_slots > 0)
                {
                    purchasableItems.Add(item);
                }
                else if (item.m_SlotSize == 0)
                {
                    purchasableItems.Add(item);
                }
            }
        }

        return purchasableItems;
    }

    /// <summary>
    /// Picks at most one engine of the route's type that is allowed but not exploitable. It prefers
    /// non-broken ones. Broken ones are considered only if there is no non-broken candidate and no
    /// broken exploitable engine of this type. The highest m_sortIndex wins, restricted to SlotSize
    /// 0 when no exploit slot is free.
    /// </summary>
    private TransportEngine GetNotExploitableEngineItems()
    {
        TransportType TransportPanelType = this.GetEngineType(this.m_Route);
        int ExploitingEngineCount = TransportManager.Instance.Engines.Count(
            (TransportEngine e) =>
                   e.Type == TransportPanelType &&
                   e.Broken &&
                   e.Exploitable &&
                   this.m_AvailableEngineItems.Any(
                       (TransportItem item) => item.m_itemId == e.ItemData.m_itemId));

        List<TransportEngine> btokenCanBeExploited = TransportManager.Instance.Engines.Where(
            (TransportEngine e) => e.Type == TransportPanelType && !e.Broken && !e.Exploitable && 
            this.m_AvailableEngineItems.Any((TransportItem item) => item.m_itemId == e.ItemData.m_itemId)).ToList();

        TransportEngine CanBeExploited = null;
        // Example: if the player owns a broken exploitable engine of this type, a broken
        // non-exploitable one is never offered here, even when no non-broken candidate exists.
        if (btokenCanBeExploited.Count == 0 && ExploitingEngineCount == 0)
        {
            btokenCanBeExploited = TransportManager.Instance.Engines.Where(
                (TransportEngine e) => e.Type == TransportPanelType && e.Broken && !e.Exploitable && 
                this.m_AvailableEngineItems.Any((TransportItem item) => item.m_itemId == e.ItemData.m_itemId)).ToList();
        }

        if (btokenCanBeExploited.Count != 0)
        {
            if (TransportManager.Instance.ExploitController.GetFreeSlotsCount(TransportPanelType) == 0)
            {
                CanBeExploited = btokenCanBeExploited.OrderByDescending((TransportEngine e) => e.ItemData.m_sortIndex).FirstOrDefault((TransportEngine e) => e.SlotSize == 0);
            }
            else
            {
                CanBeExploited = btokenCanBeExploited.OrderByDescending((TransportEngine e) => e.ItemData.m_sortIndex).FirstOrDefault();
            }
        }

        return CanBeExploited;
    }

    /// <summary>
    /// Offers a compatible, visible wagon type while the free non-broken instances plus those
    /// already in slots stay below the engine's WagonCountLimit. Example: limit 4, 2 free and 1
    /// selected gives 3 &lt; 4, so the type is offered; at 4 it is not.
    /// </summary>
    private List<WagonItem> GetPurchasableWagonItems(TransportEngine engine)
    {
        List<WagonItem> allCompatibelWagons = new List<WagonItem>(this.m_AvailableWagonItems.Where(
            (WagonItem w)
            => engine.CompatibelWagonIds.Any(
                (int wagonId) => wagonId == w.m_itemId)));

        List<WagonItem> purchasableWagons = new List<WagonItem>();
        List<TransportWagon> availableWagons = this.GetAvailableWagons(this.m_SelectedEngine);

        foreach (WagonItem item in allCompatibelWagons)
        {
            if (item.m_InventoryHide || item.m_ShopHide)
            {
                continue;
            }

            int numWagonsOfItem = availableWagons.Count(
                (TransportWagon w)
                => w.ItemData.m_itemId == item.m_itemId && !w.Broken);
            numWagonsOfItem += this.m_SelectedWagons.Count(
                (TransportWagon w)
                => w != null && w.ItemData.m_itemId == item.m_itemId);
            if (numWagonsOfItem < engine.WagonCountLimit)
            {
                purchasableWagons.Add(item);
            }
        }

        return purchasableWagons;
    }

    /// <summary>
    /// Lists allowed, visible wagon types the given engine cannot pull, so the list can show them
    /// as unavailable with an engine that could pull them.
    /// </summary>
    private List<WagonItem> GetUnavailableWagons(TransportEngine engine)
    {
        List<WagonItem> incompatibleWagons = new List<WagonItem>(this.m_AvailableWagonItems.Where(
            (WagonItem w)
            => !w.m_InventoryHide &&
                !w.m_ShopHide &&
                !engine.CompatibelWagonIds.Any(
                    (int wagonId) => wagonId == w.m_itemId)));
        return incompatibleWagons;
    }

    /// <summary>
    /// Lists engine types of the route's type that the contract allows and that are visible but
    /// still locked. With no free exploit slots, only types with m_SlotSize 0 remain. Results are
    /// in ascending m_sortIndex.
    /// </summary>
    private List<TransportItem> GetLockedEngineItems()
    {
        IEnumerable<TransportItem> allEngines = PrefabData<ItemManager>.Instance.GetItems<TransportItem>(true);
        TransportType engineType = this.GetEngineType(this.m_Route);
        List<TransportItem> lockedItems = new List<TransportItem>(allEngines.Where(
            (TransportItem e)
            => e.m_transportType == engineType &&
                    !e.m_InventoryHide &&
                    !e.m_ShopHide &&
                    !e.CheckUnlock(null) &&
                    this.m_ContractItemData.m_transportIds.Any(
                        (int itemId) => itemId == e.m_itemId)).OrderBy(e => e.m_sortIndex));
        
        if (TransportManager.Instance.ExploitController.GetFreeSlotsCount(engineType) == 0)
        {
            lockedItems = lockedItems.Where((TransportItem e) => e.m_SlotSize == 0).OrderBy(e => e.m_sortIndex).ToList();
        }

        lockedItems.Sort((TransportItem x, TransportItem y) => x.m_sortIndex - y.m_sortIndex);
        return lockedItems;
    }

    public List<UIInventoryItem> ItemPanels
    {
        get { return this.m_ItemPanels; }
    }

    public List<UIShopItem> ShopPanels
    {
        get { return this.m_ShopPanels;  }
    }

    /// <summary>
    /// Creates only as many extra pooled panels as needed (none when the pool is already big
    /// enough), fills one per item, adds each to the list view and hides the rest. In wagon mode, a
    /// wagon whose item id is not among the engine's m_EfficientWagonIds gets the localized
    /// inefficient_wagon note.
    /// </summary>
    private void ShowPanelsInUse(List<IInventoryItem> items)
    {
        int createCount = items.Count - this.m_PanelsInUse.Count;
        for (int i = 0; i < createCount; ++i)
        {
            this.CreatePanelInUse();
        }

        for (int i = 0; i < items.Count; ++i)
        {
            string additionalInfo = null;
            if (this.m_SelectionMode == TransportSelectionMode.Wagons && this.m_SelectedEngine != null && !this.m_SelectedEngine.ItemData.m_EfficientWagonIds.Contains(items[i].Item.m_itemId))
            {
                additionalInfo = LocMan.GetStr("inefficient_wagon");
            }

            this.m_PanelsInUse[i].gameObject.SetActive(true);
            // Panel names are the family's prefix digit followed by the index padded to six
            // digits; index 3 here becomes 4000003. Each family uses its own prefix.
            this.m_PanelsInUse[i].gameObject.name = $"4{i:D6}";
            this.m_PanelsInUse[i].Init(items[i], true, true, additionalInfo);
            this.m_SelectionListView.AddItem(this.m_PanelsInUse[i].gameObject);
        }

        if (this.m_SelectionMode == TransportSelectionMode.Wagons && this.m_SelectedEngine != null)
        {
            for (int j = 0; j < items.Count; j++)
            {
                this.m_PanelsInUse[j].gameObject.SetActive(true);
            }
        }

        for (int j = items.Count; j < this.m_PanelsInUse.Count; j++)
        {
            this.m_PanelsInUse[j].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every in-use panel without returning it to the pool.
    /// </summary>
    private void HidePanelsInUse()
    {
        foreach (UIInventoryItem panel in this.m_PanelsInUse)
        {
            panel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same grow, fill and hide pattern as ShowPanelsInUse, for the selectable owned
    /// items. Each entry is a grouped proxy from the group builders.
    /// </summary>
    private void ShowItemPanels(List<InventoryItemProxy> items)
    {
        int createCount = items.Count - this.m_ItemPanels.Count;
        for (int i = 0; i < createCount; ++i)
        {
            this.CreateItemPanel();
        }

        for (int i = 0; i < items.Count; ++i)
        {
            string additionalInfo = null;
            if (this.m_SelectionMode == TransportSelectionMode.Wagons && this.m_SelectedEngine != null && !this.m_SelectedEngine.ItemData.m_EfficientWagonIds.Contains(items[i].Item.m_itemId))
            {
                additionalInfo = LocMan.GetStr("inefficient_wagon");
            }

            this.m_ItemPanels[i].gameObject.SetActive(true);
            this.m_ItemPanels[i].gameObject.name = $"1{i:D6}";
            this.m_ItemPanels[i].Init(items[i], true, false, additionalInfo);
            this.m_SelectionListView.AddItem(this.m_ItemPanels[i].gameObject);
        }

        for (int i = items.Count; i < this.m_ItemPanels.Count; i++)
        {
            this.m_ItemPanels[i].gameObject.SetActive(false);
        }
    }

    private void HideItemPanels()
    {
        foreach (UIInventoryItem panel in this.m_ItemPanels)
        {
            panel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes a non-generic IList so both List&lt;TransportItem&gt; and List&lt;WagonItem&gt; can be
    /// passed; each entry is read as BaseItem. Leftover panels are hidden and reset with
    /// Setup(null, null, false).
    /// </summary>
    private void ShowShopPanels(IList items)
    {
        int createCount = items.Count - this.m_ShopPanels.Count;
        for (int i = 0; i < createCount; ++i)
        {
            this.CreateShopPanel();
        }

        for (int i = 0; i < items.Count; ++i)
        {
            string additionalInfo = null;
            if (this.m_SelectionMode == TransportSelectionMode.Wagons && this.m_SelectedEngine != null && !this.m_SelectedEngine.ItemData.m_EfficientWagonIds.Contains((items[i] as BaseItem).m_itemId))
            {
                additionalInfo = LocMan.GetStr("inefficient_wagon");
            }

            this.m_ShopPanels[i].gameObject.SetActive(true);
            this.m_ShopPanels[i].Setup(items[i] as BaseItem, additionalInfo, true);
            this.m_ShopPanels[i].gameObject.name = $"3{i:D6}";

            this.m_ShopPanels[i].DisableTopCableFix = true;

            this.m_SelectionListView.AddItem(this.m_ShopPanels[i].gameObject);
        }

        for (int j = items.Count; j < this.m_ShopPanels.Count; j++)
        {
            this.m_ShopPanels[j].gameObject.SetActive(false);
            this.m_ShopPanels[j].Setup(null, null, false);
        }
    }

    private void HideShopPanels()
    {
        foreach (UIShopItem panel in this.m_ShopPanels)
        {
            panel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Locked entries reuse the shop panel type with no extra info and false as the last Setup
    /// argument. Unlike ShowShopPanels, it never adds the inefficient-wagon note.
    /// </summary>
    private void ShowLockedPanels(IList items)
    {
        int createCount = items.Count - this.m_LockedPanels.Count;
        for (int i = 0; i < createCount; ++i)
        {
            this.CreateLockedPanel();
        }

        for (int i = 0; i < items.Count; ++i)
        {
            this.m_LockedPanels[i].gameObject.SetActive(true);
            this.m_LockedPanels[i].Setup(items[i] as BaseItem, null, false);
            this.m_LockedPanels[i].gameObject.name = $"9{i:D6}";

            this.m_LockedPanels[i].DisableTopCableFix = true;

            this.m_SelectionListView.AddItem(this.m_LockedPanels[i].gameObject);
        }

        for (int j = items.Count; j < this.m_LockedPanels.Count; j++)
        {
            this.m_LockedPanels[j].gameObject.SetActive(false);
            this.m_LockedPanels[j].Setup(null, null, false);
        }
    }

    private void HideLockedPanels()
    {
        foreach (UIShopItem panel in this.m_LockedPanels)
        {
            panel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Accepts a list of TransportEngine or of RepairableItemProxy. Each entry is cast to
    /// IRepairableItem for Init.
    /// </summary>
    private void ShowRepairPanels(IList items)
    {
        int createCount = items.Count - this.m_EngineRepairPanels.Count;
        for (int i = 0; i < createCount; ++i)
        {
            this.CreateRepairPanel();
        }

        for (int i = 0; i < items.Count; ++i)
        {
            this.m_EngineRepairPanels[i].gameObject.SetActive(true);
            this.m_EngineRepairPanels[i].gameObject.name = $"2{i:D6}";
            this.m_EngineRepairPanels[i].Init(items[i] as IRepairableItem, true, false);
            this.m_SelectionListView.AddItem(this.m_EngineRepairPanels[i].gameObject);
        }

        for (int j = items.Count; j < this.m_EngineRepairPanels.Count; j++)
        {
            this.m_EngineRepairPanels[j].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// For each wagon type the engine cannot pull, names an engine that could pull it. It first
    /// looks for an owned available engine of another item type. If there is none, it takes the
    /// first contract-allowed, non-leasehold engine item type, in m_sortIndex order, whose
    /// m_wagonIds include the wagon. Entries that are not WagonItem are skipped.
    /// </summary>
    private void ShowUnavailableWagonPanels(IList items)
    {
        int createCount = items.Count - this.m_UnavailableWagonPanels.Count;
        for (int i = 0; i < createCount; ++i)
        {
            this.CreateUnavailableWagonPanel();
        }

        for (int i = 0; i < items.Count; ++i)
        {
            WagonItem wagonItem = items[i] as WagonItem;
            if (wagonItem == null)
            {
                continue;
            }

            this.m_UnavailableWagonPanels[i].gameObject.SetActive(true);
            this.m_UnavailableWagonPanels[i].gameObject.name = $"9{i:D6}";

            // The inner test requires both that the wagon id is compatible and that the engine's
            // item id differs from the selected engine's. Among the available engines, the first
            // in m_sortIndex order that passes is taken.
            TransportEngine engineStockAvailable = this.GetAvailableEngines().OrderBy(e => e.ItemData.m_sortIndex).FirstOrDefault((e) => e.CompatibelWagonIds.Any(w => w == wagonItem.m_itemId && !(e.ItemData.m_itemId == this.m_SelectedEngine.ItemData.m_itemId)));
            if (engineStockAvailable != null && engineStockAvailable != this.m_SelectedEngine)
            {
                this.m_UnavailableWagonPanels[i].Init(items[i] as WagonItem, engineStockAvailable.ItemData);
            }
            else
            {
                TransportItem itemEngineAvailable = new List<TransportItem>(PrefabData<ItemManager>.Instance.GetItems<TransportItem>(true).Where(
                  (TransportItem e) => this.m_ContractItemData.m_transportIds.Any(
                      (int itemId) => itemId == e.m_itemId)).OrderBy(e => e.m_sortIndex)).FirstOrDefault(ei => !ei.m_Leasehold && ei.m_wagonIds.Any(id => id == wagonItem.m_itemId));
                this.m_UnavailableWagonPanels[i].Init(items[i] as WagonItem, itemEngineAvailable);
            }

            this.m_SelectionListView.AddItem(this.m_UnavailableWagonPanels[i].gameObject);
        }

        for (int j = items.Count; j < this.m_UnavailableWagonPanels.Count; j++)
        {
            this.m_UnavailableWagonPanels[j].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every repair panel without returning it to the pool.
    /// </summary>
    private void HideRepairPanels()
    {
        foreach (UIRepairableItem panel in this.m_EngineRepairPanels)
        {
            panel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes an object from the shared inventory pool, moves it to the list view's layer, adds a
    /// fresh UIInventoryItem and wires its use event. PushAllPanels later destroys that component,
    /// which also drops the subscription.
    /// </summary>
    private UIInventoryItem CreatePanelInUse()
    {
        UnityEngine.GameObject panelGo = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
        NGUITools.SetLayer(panelGo, this.m_SelectionListView.gameObject.layer);
        UIInventoryItem panel = panelGo.AddComponent<UIInventoryItem>();
        this.m_PanelsInUse.Add(panel);

        panel.OnItemUse += new System.Action<UIInventoryItem, ItemPrice>(this.OnItemInUsePanelSelected);
        return panel;
    }

    /// <summary>
    /// Same as CreatePanelInUse, except that using the panel selects the item instead of dropping
    /// it.
    /// </summary>
    private UIInventoryItem CreateItemPanel()
    {
        UnityEngine.GameObject panelGo = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
        NGUITools.SetLayer(panelGo, this.m_SelectionListView.gameObject.layer);
        UIInventoryItem panel = panelGo.AddComponent<UIInventoryItem>();
        this.m_ItemPanels.Add(panel);

        panel.OnItemUse += new System.Action<UIInventoryItem, ItemPrice>(this.OnItemPanelSelected);
        return panel;
    }

    /// <summary>
    /// Shop objects from the pool already carry UIShopItem, so the component is fetched rather than
    /// added. PushAllPanels returns it to the pool intact.
    /// </summary>
    private UIShopItem CreateShopPanel()
    {
        UnityEngine.GameObject panelGo = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.ShopItem);
        NGUITools.SetLayer(panelGo, this.m_SelectionListView.gameObject.layer);
        UIShopItem shopItem = panelGo.GetComponent<UIShopItem>();
        this.m_ShopPanels.Add(shopItem);

        shopItem.OnItemBuy += new System.Action<UIShopItem, ItemPrice>(this.OnItemPurchased);
        return shopItem;
    }

    /// <summary>
    /// Locked panels share the shop pool type and the purchase handler with the shop panels.
    /// </summary>
    private UIShopItem CreateLockedPanel()
    {
        UnityEngine.GameObject panelGo = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.ShopItem);
        NGUITools.SetLayer(panelGo, this.m_SelectionListView.gameObject.layer);
        UIShopItem shopItem = panelGo.GetComponent<UIShopItem>();
        this.m_LockedPanels.Add(shopItem);

        shopItem.OnItemBuy += new System.Action<UIShopItem, ItemPrice>(this.OnItemPurchased);
        return shopItem;
    }

    /// <summary>
    /// The repair panel's start and completion events only ask for a list rebuild, since repair
    /// changes which engines count as usable.
    /// </summary>
    private UIRepairableItem CreateRepairPanel()
    {
        UnityEngine.GameObject panelGo = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
        NGUITools.SetLayer(panelGo, this.m_SelectionListView.gameObject.layer);
        UIRepairableItem panel = panelGo.AddComponent<UIRepairableItem>();
        this.m_EngineRepairPanels.Add(panel);

        panel.OnRepairComplete += (UIRepairableItem obj) =>
        {
            this.m_PendingRefreshSelectionPanelList = true;
        };
        panel.OnStartRepairing += (UIRepairableItem obj) =>
        {
            this.m_PendingRefreshSelectionPanelList = true;
        };

        return panel;
    }

    /// <summary>
    /// Unavailable-wagon panels have no input handler; they only display the wagon and a suggested
    /// engine.
    /// </summary>
    private UIUnavailableWagon CreateUnavailableWagonPanel()
    {
        UnityEngine.GameObject panelGo = WindowsManager.Instance.CommonPanelsPool.PullPanel(PanelsPool.PanelTypes.InventoryItem);
        NGUITools.SetLayer(panelGo, this.m_SelectionListView.gameObject.layer);
        UIUnavailableWagon panel = panelGo.AddComponent<UIUnavailableWagon>();
        this.m_UnavailableWagonPanels.Add(panel);

        return panel;
    }

    /// <summary>
    /// Detaches each pooled panel and returns it to its pool type. It destroys the components this
    /// class added to inventory-type objects, so the next pull can add fresh ones; shop components
    /// stay on their objects. The add-slot and exploitable panels are destroyed outright, and all
    /// family lists end up empty.
    /// </summary>
    private void PushAllPanels()
    {
        if (this.m_AddSlotPanel != null)
        {
            UnityEngine.Object.Destroy(this.m_AddSlotPanel);
        }

        if (this.m_ExploitableEnginePanel != null)
        {
            UnityEngine.Object.Destroy(this.m_ExploitableEnginePanel);
        }

        foreach (UIUnavailableWagon panel in this.m_UnavailableWagonPanels)
        {
            panel.transform.parent = null;
            WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, panel.gameObject);
            UnityEngine.Object.Destroy(panel);
        }

        this.m_UnavailableWagonPanels.Clear();
        foreach (UIInventoryItem panel in this.m_PanelsInUse)
        {
            panel.transform.parent = null;
            WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, panel.gameObject);
            UnityEngine.Object.Destroy(panel);
        }

        this.m_PanelsInUse.Clear();
        foreach (UIInventoryItem panel in this.m_ItemPanels)
        {
            panel.transform.parent = null;
            WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, panel.gameObject);
            UnityEngine.Object.Destroy(panel);
        }

        this.m_ItemPanels.Clear();
        foreach (UIShopItem panel in this.m_ShopPanels)
        {
            panel.transform.parent = null;
            WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.ShopItem, panel.gameObject);
        }

        this.m_ShopPanels.Clear();
        foreach (UIShopItem panel in this.m_LockedPanels)
        {
            panel.transform.parent = null;
            WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.ShopItem, panel.gameObject);
        }

        this.m_LockedPanels.Clear();
        foreach (UIRepairableItem panel in this.m_EngineRepairPanels)
        {
            panel.transform.parent = null;
            WindowsManager.Instance.CommonPanelsPool.PushPanel(PanelsPool.PanelTypes.InventoryItem, panel.gameObject);
            UnityEngine.Object.Destroy(panel);
        }

        this.m_EngineRepairPanels.Clear();
    }

    /// <summary>
    /// Script hook that presses UI elements by component id, sending eventIdentifier's string value
    /// as a Unity message to the chosen button. It returns true when a message was sent.
    /// </summary>
    public  bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.TransportWindowTakeMax:
                // Gathers the gameObject and item data of every inventory panel and every shop
                // panel under this window, inventory panels first.
                IEnumerable<KeyValuePair<UnityEngine.GameObject, BaseItem>> inventoryItems = base.GetComponentsInChildren<UIInventoryItem>().Select((a) => new KeyValuePair<UnityEngine.GameObject, BaseItem>(a.gameObject, a.InventoryItem.Item));
                IEnumerable<KeyValuePair<UnityEngine.GameObject, BaseItem>> shopItems = base.GetComponentsInChildren<UIShopItem>().Select((a) => new KeyValuePair<UnityEngine.GameObject, BaseItem>(a.gameObject, a.ItemData));
                KeyValuePair<UnityEngine.GameObject, BaseItem>[] unitedItems = inventoryItems.Concat(shopItems).ToArray();

                // Takes the highest m_itemLevel among entries with a positive m_priceReal, then
                // the first entry of any price at that level. Example: paid items at levels 2 and
                // 5 select the first level-5 entry.
                int maxLevel = unitedItems.Where(a => a.Value.m_priceReal > 0).Max(a => a.Value.m_itemLevel);
                KeyValuePair<UnityEngine.GameObject, BaseItem> itemWithMaxLevel = unitedItems.FirstOrDefault(a => a.Value.m_itemLevel == maxLevel);
                
                if (itemWithMaxLevel.Value != null)
                {
                    // The message goes to whichever control the object has: the main button of an
                    // item panel view, or the buy button of a shop item.
                    UIItemPanelView itemPanel = itemWithMaxLevel.Key.GetComponent<UIItemPanelView>();
                    if (itemPanel != null)
                    {
                        itemPanel.m_MainButton.SendMessage(eventIdentifier.GetStringValue());
                    }

                    UIShopItem shopItem = itemWithMaxLevel.Key.GetComponent<UIShopItem>();
                    if (shopItem != null)
                    {
                        shopItem.BuyButton.SendMessage(eventIdentifier.GetStringValue());
                    }

                    return true;
                }
                break;
            case ComponentId.TransportWindowSelectTransport:
                KeyValuePair<UnityEngine.GameObject, int>[] panels = base.GetComponentsInChildren<UIInventoryItem>().Select((a) => new KeyValuePair<UnityEngine.GameObject, int>(a.gameObject, a.InventoryItem.Item.m_itemId)).ToArray();

                // A non-zero itemId presses the first inventory panel showing that item id. Zero
                // presses the first inventory panel found.
                if (itemId != 0)
                {
                    foreach (KeyValuePair<UnityEngine.GameObject, int> item in panels)
                    {
                        if (item.Value == itemId)
                        {
                            item.Key.GetComponent<UIItemPanelView>().m_MainButton.SendMessage(eventIdentifier.GetStringValue());
                            return true;
                        }
                    }
                }
                else
                {
                    panels[0].Key.GetComponent<UIItemPanelView>().m_MainButton.SendMessage(eventIdentifier.GetStringValue());
                    return true;
                }

                break;
            case ComponentId.ButtonExecuteContract:
                this.m_StartButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            case ComponentId.ButtonClose:
                this.m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            default:
                return false;
        }

        return false;
    }

    /// <summary>
    /// Returns the panel's engine directly, or the first engine inside a grouped proxy. It returns
    /// null when neither applies or the proxy is empty.
    /// </summary>
    private TransportEngine GetEngineFromPanel(UIInventoryItem panel)
    {
        if (panel.InventoryItem is TransportEngine)
        {
            return panel.InventoryItem as TransportEngine;
        }

        if (panel.InventoryItem is InventoryItemProxy)
        {
            InventoryItemProxy proxyItem = panel.InventoryItem as InventoryItemProxy;
            if (proxyItem.InventoryItems.Count > 0)
            {
                return proxyItem.InventoryItems[0] as TransportEngine;
            }
        }

        return null;
    }

    /// <summary>
    /// Does the same as GetEngineFromPanel for wagons: the panel's wagon directly, or the first
    /// wagon of a grouped proxy, else null.
    /// </summary>
    private TransportWagon GetWagonFromPanel(UIInventoryItem panel)
    {
        if (panel.InventoryItem is TransportWagon)
        {
            return panel.InventoryItem as TransportWagon;
        }

        if (panel.InventoryItem is InventoryItemProxy)
        {
            InventoryItemProxy proxyItem = panel.InventoryItem as InventoryItemProxy;
            if (proxyItem.InventoryItems.Count > 0)
            {
                return proxyItem.InventoryItems[0] as TransportWagon;
            }
        }

        return null;
    }
}
