/*
 * Runs the mine detail window. When it opens, it takes the MineLogic passed as context and focuses
 * the map camera on it. It then picks one of two top panels, depending on the mine's storage, and
 * builds a city shield for each available route that leaves the mine. Finally it fills the
 * contract container with up to four contracts for the selected destination. Shield, panel and
 * button clicks either open other windows by name, start a contract (paying from mine storage
 * first and buying the rest), or switch the destination and rebuild the contract list. Handlers on
 * the mine, its storage and its route contracts are added in OnOpened and removed in OnClosed, and
 * a small guide state plus CallEvent let scripts point at or press specific buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;

/// <summary>
/// DefaultButton always resolves to the upgrade button of the panel that SelectActiveTopPanel
/// chose, so it changes whenever the window is reopened for a mine with a different storage state.
/// </summary>
public class UIMineWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    /// <summary>
    /// Tracks which guide is showing. Each Show method acts only from None and each Hide method
    /// resets to None only from its own mode, so at most one guide is active.
    /// </summary>
    private enum GuideMode
    {
        None,
        ExecuteContract,
        BuildRoute,
    };

    /// <summary>
    /// Caps both the number of panels built by GetContractPanelsData and the number of contracts
    /// handed to the transport window.
    /// </summary>
    private const int CONTRACTS_COUNT_MAX = 4;
    /// <summary>
    /// Zoom passed to StartFocusing when the window opens on a mine.
    /// </summary>
    private const float FOCUS_TO_MINE_ZOOM = 0.75f;
    [SerializeField]
    private UIBaseButton m_closeButton;
    [SerializeField]
    private UILabel m_windowLabel;
    [SerializeField]
    private UIContractContainer m_contractContainer;
    [SerializeField]
    private UIBaseButton m_NextContractButton;


    [SerializeField] private UIMineWindowTopPanel m_NormalTopPanel;
    [SerializeField] private UIMineWindowTopPanel m_StorageTopPanel;

    [SerializeField] private UICityShield m_CityShieldPrefab;

    private CityLogic m_currentCity;
    /// <summary>
    /// Destination for the contracts shown. InitializeConnections sets it to the chosen free
    /// route's head node, and OnCityButtonClick changes it. It stays null when no route qualifies,
    /// and GetContractsData then falls back to the mine's full contract list.
    /// </summary>
    private IRouteNode m_CurrentDestinationNode;
    /// <summary>
    /// One entry per shield currently shown; InitializeConnections destroys the old shields and
    /// rebuilds this list on each open.
    /// </summary>
    private List<CityConnectionInfo> m_CityInfoList = new List<CityConnectionInfo>();

    private List<UIToggleButtonWithLamp> m_toggleButtons;
    /// <summary>
    /// Last array handed to the contract container; ShowTransportWindow and
    /// OnTrainOptsButtonClicked pick their contract lists from it, so it must be rebuilt whenever
    /// the destination changes.
    /// </summary>
    private UIContractPanelItemData[] m_contractPanelsItemData;

    private GuideMode m_GuideMode;

    public MineLogic Mine { get; private set; }
    public UIBaseButton DefaultButton
    {
        get { return ActiveTopPanel.m_UpgradeButton; }
    }

    public UIBaseButton NextContractButton
    {
        get { return m_NextContractButton; }
    }




    public List<UIToggleButtonWithLamp> ToggleButtons { get { return m_toggleButtons; } }
    public UIContractContainer ContractContainer { get { return m_contractContainer; } }
    public UIMineWindowTopPanel ActiveTopPanel { get; private set; }

    /// <summary>
    /// Expects a MineLogic as context, because every later step dereferences Mine.
    /// </summary>
    protected override void OnOpened(object context)
    {
        
        Mine = context as MineLogic;

        // Must run first, because every ActiveTopPanel call below and in the handlers goes to the
        // panel chosen here.
        SelectActiveTopPanel();

        // The camera stays focused on the mine while the window is open; OnClosed ends this focus
        // unless a contract is running on the selected road.
        GameManager.Instance.m_MapCamera.StartFocusing(((Component)Mine).transform, Vector3.zero, FOCUS_TO_MINE_ZOOM, float.MaxValue, true, false);

        // The resource image is set only when the mine's resource item id resolves to a
        // ResourceItem; otherwise the panel keeps whatever image it had.
        var drawableItem = PrefabData<ItemManager>.Instance.GetItem(Mine.ItemData.m_resourceItemId) as ResourceItem;
        if (drawableItem != null)
        {
            ActiveTopPanel.SetResourceImageTextureId(drawableItem.m_itemId);
        }
        GUIManager.Instance.ForceHideMapShield(true);

        // Mines of level 5 and above get the gold slider, and levels up to 4 get the blue one.
        if (Mine.ItemData.m_itemLevel > 4)
        {
            ActiveTopPanel.SetSliderStyle(UIMineWindowTopPanel.SliderStyle.Gold);
        }
        else
        {
            ActiveTopPanel.SetSliderStyle(UIMineWindowTopPanel.SliderStyle.Blue);
        }
        

        // Connections must be built before the panel data, because they set
        // m_CurrentDestinationNode, which GetContractPanelsData reads. Removing the contract
        // handlers before adding them keeps one subscription per contract when OnOpened runs again
        // for the same mine.
        InitializeConnections();
        UnsubscribeFromContracts();
        SubscribeToActiveContracts();
        m_contractPanelsItemData = GetContractPanelsData();
        m_contractContainer.Initialize(m_contractPanelsItemData);
        // RefreshWindow may close the window straight away if the mine is waiting for building,
        // building or upgrading.
        RefreshWindow();

        m_contractContainer.OnStartButtonClicked += OnStartButtonClicked;
        m_contractContainer.OnTransportButtonClicked += OnTransportButtonClicked;
        m_closeButton.OnButtonClick += OnCloseButtonPressed;
        ActiveTopPanel.UpgradeButtonClick += OnUpgradeButtonClicked;
        ActiveTopPanel.RecoverButtonClick += OnRecoverButtonClicked;
        // These three mine and storage handlers are removed again in OnClosed.
        Mine.OnStateChange += OnMineStateChange;
        Mine.OnResourceChange += OnResourceChanged;
        Mine.Storage.Change += OnMineStorageChanged;
    }

    /// <summary>
    /// The normal panel is used only when the storage has no fixed item ids and is empty. Any fixed
    /// id selects the storage panel even when storage is empty, so RefreshStorageContent can show
    /// those ids at zero.
    /// </summary>
    private void SelectActiveTopPanel()
    {
        bool isNormalPanelActive = Mine.Storage.FixedItemIds.Count > 0
            ? false
            : Mine.Storage.IsEmpty();
        m_NormalTopPanel.gameObject.SetActive(isNormalPanelActive);
        m_StorageTopPanel.gameObject.SetActive(!isNormalPanelActive);

        if (isNormalPanelActive)
        {
            ActiveTopPanel = m_NormalTopPanel;
        }
        else
        {
            ActiveTopPanel = m_StorageTopPanel;
        }
    }

    /// <summary>
    /// Redraws the resource slider and plays the panel's resource animation each time the mine
    /// reports a resource change.
    /// </summary>
    private void OnResourceChanged(MineLogic obj)
    {
        DisplayResourceAmount();
        ActiveTopPanel.PlayResourceImageAnimation();
    }


    /// <summary>
    /// Refreshes every shield and the contract container when the window regains focus, so route
    /// and contract states that changed while another window was on top are shown.
    /// </summary>
    protected override void OnFocused()
    {
        base.OnFocused();
        foreach (var connectionInfo in m_CityInfoList)
        {
            connectionInfo.m_CityShield.Refresh();
        }
        if (ContractContainer != null)
        {
            ContractContainer.Refresh();
        }
    }

    private void OnRecoverButtonClicked(UIMineWindowTopPanel sender)
    {
        WindowsManager.Instance.OpenWindow("UIMineRecoverWindow", Mine);
    }

    /// <summary>
    /// Steps backwards through the working mines, wrapping around, and reloads this same window
    /// instance through OnOpened. With three working mines and the current one at index 0, the
    /// index becomes -1 and wraps to 2. A mine that is not working is not in the list, so IndexOf
    /// gives -1, which becomes -2 and also wraps to the last mine.
    /// </summary>
    private void OnPrevMine()
    {
        var workingMines = MineManager.Instance.Mines.Where(m => m.State == MineState.Working).ToList();
        if (workingMines.Count > 0)
        {
            int theNextMineIndex = workingMines.IndexOf(Mine);
            theNextMineIndex--;
            if (theNextMineIndex < 0)
            {
                theNextMineIndex = workingMines.Count - 1;
            }

            var nextMine = workingMines[theNextMineIndex] as MineLogic;
            OnOpened(nextMine);
        }
    }

    /// <summary>
    /// Steps forwards through the working mines, wrapping around, and closes this window before
    /// opening a fresh one for the next mine. At index 2 of 3, the index becomes 3 and wraps to 0.
    /// A current mine that is not in the list gives -1, which becomes 0, the first working mine.
    /// </summary>
    private void OnNextMine()
    {
        var workingMines = MineManager.Instance.Mines.Where(m => m.State == MineState.Working).ToList();
        if (workingMines.Count > 0)
        {
            int theNextMineIndex = workingMines.IndexOf(Mine);
            theNextMineIndex++;
            if (theNextMineIndex >= workingMines.Count)
            {
                theNextMineIndex = 0;
            }

            var nextMine = workingMines[theNextMineIndex] as MineLogic;
            Close();
            WindowsManager.Instance.OpenWindow("UIMineWindow", nextMine);
        }
    }

    /// <summary>
    /// Contracts are looked up by route id, because a started contract has its Id set to its
    /// route's id in ExecuteContract.
    /// </summary>
    private void SubscribeToActiveContracts()
    {
        foreach (var aRouteLogic in Mine.Routes)
        {
            var contract = ContractManager.Instance.GetContract(aRouteLogic.Id);
            if (contract != null)
            {
                contract.OnClose += OnCloseContract;
                contract.OnComplete += OnContractComplete;
            }
        }
    }

    private void UnsubscribeFromContracts()
    {
        foreach (var aRouteLogic in Mine.Routes)
        {
            var contract = ContractManager.Instance.GetContract(aRouteLogic.Id);
            if (contract != null)
            {
                contract.OnClose -= OnCloseContract;
                contract.OnComplete -= OnContractComplete;
            }
        }
    }

    /// <summary>
    /// A contract that completes while the window is open has its reward collected immediately.
    /// </summary>
    private void OnContractComplete(Contract contract)
    {
        CollectContract(contract);
    }

    /// <summary>
    /// Detaches both handlers, so a closed contract no longer calls into this window.
    /// </summary>
    private void OnCloseContract(Contract contract)
    {
        contract.OnClose -= OnCloseContract;
        contract.OnComplete -= OnContractComplete;
    }

    /// <summary>
    /// Comparison for List.Sort that puts a higher m_Priority first and breaks ties by a lower
    /// m_Id. For example, priorities 2 and 5 put the priority-5 route first, and two priority-3
    /// routes with ids 7 and 4 sort as 4 then 7.
    /// </summary>
    private int CompereRoutes(RouteLogic first, RouteLogic second)
    {
        if (first.RouteProfile.m_Priority < second.RouteProfile.m_Priority)
            return 1;
        if(first.RouteProfile.m_Priority > second.RouteProfile.m_Priority)
            return -1;
        if(first.RouteProfile.m_Id > second.RouteProfile.m_Id)
            return 1;
        if (first.RouteProfile.m_Id < second.RouteProfile.m_Id)
            return -1;
        return 0;
    }

    private void InitializeConnections()
    {
        // Shields from a previous open are destroyed first, so reopening or switching mines does
        // not stack duplicates.
        foreach (var citInfo in m_CityInfoList)
        {
            Destroy(citInfo.m_CityShield.gameObject);
        }

        m_CityInfoList.Clear();
        // Sorts Mine.Routes in place, so its priority order is also what FindRoadToCity walks
        // later; the candidate choice below depends on this order.
        Mine.Routes.Sort(CompereRoutes);
        IRouteNode candidateDestinationNode = null;
        CityConnectionInfo candidateCityConnectionInfo = null;
        RouteLogic candidateRound = null;

        foreach (var aRouteLogic in Mine.Routes)
        {
            // Only routes whose tail is this mine get a shield, with the head as the destination;
            // routes that arrive at the mine are skipped.
            IRouteNode destinationNode = (aRouteLogic.TailNode == Mine) ? aRouteLogic.HeadNode : null;
            if (destinationNode != null && destinationNode.IsAvailable) 
            {
                var cityConnectionInfo = new CityConnectionInfo();
                cityConnectionInfo.m_Route = aRouteLogic;
                cityConnectionInfo.m_CityShield = Instantiate(m_CityShieldPrefab) as UICityShield;
                cityConnectionInfo.m_CityShield.transform.parent = this.transform;
                                
                var myCoords = GameGrid.TileIdToCoords(Mine.TileId);
                var destinationCoords = GameGrid.TileIdToCoords(destinationNode.TileId);
                // The arrow points Right when the destination lies at a smaller x than the mine
                // and Left otherwise, including when both x values are equal.
                var arrowDirection =
                    destinationCoords.x < myCoords.x
                        ? UICityShield.ArrowDirection.Right
                        : UICityShield.ArrowDirection.Left;

                cityConnectionInfo.m_CityShield.Departure = Mine;
                cityConnectionInfo.m_CityShield.Destination = destinationNode;
                // The caption shows the route level plus one, so a level-0 route is labelled as
                // level 1.
                var caption = LocMan.GetStrFormat("route_arrow_level_text", aRouteLogic.Level + 1, destinationNode.Name);
                cityConnectionInfo.m_CityShield.Initialize(arrowDirection, caption, aRouteLogic);
                cityConnectionInfo.m_CityShield.WindowCamera = WindowCamera;
                cityConnectionInfo.m_CityShield.GameCamera = GameManager.Instance.m_MapCamera.m_CameraComponent;

                cityConnectionInfo.m_CityShield.OnCityButtonClicked += OnCityButtonClick;
                cityConnectionInfo.m_CityShield.OnRoadButtonClicked += OnRoadButtonClick;

                m_CityInfoList.Add(cityConnectionInfo);

                // Every shield starts switched off; after the loop at most one, the candidate, is
                // switched on.
                cityConnectionInfo.m_CityShield.IsOn = false;
                // A route can become the default destination only if it is working, not occupied
                // and has no registered contract.
                if ( 
                    destinationNode.IsAvailable && 
                    aRouteLogic.State == RouteState.Working &&
                    !aRouteLogic.Occupied &&
                    ContractManager.Instance.GetContract(aRouteLogic.Id) == null
                    )
                {
                    // The first qualifying route in priority order is kept, unless its path is
                    // locked; a locked candidate is replaced by the next qualifying route. For
                    // example, with qualifying routes A (locked), B (unlocked) and C, B is chosen
                    // and C is ignored. If every qualifying route is locked, the last one wins.
                    if (candidateCityConnectionInfo == null || candidateRound.PathLocked )
                    {
                        // select the candidate with highest priority
                       
                        candidateDestinationNode = destinationNode;
                        candidateCityConnectionInfo = cityConnectionInfo;
                        candidateRound = aRouteLogic;
                    }
                }
            }
        }
        if (candidateCityConnectionInfo != null)
        {
            candidateCityConnectionInfo.m_CityShield.IsOn = true;
        }
        // Stays null when no route qualifies, which leaves every shield off.
        m_CurrentDestinationNode = candidateDestinationNode;
    }

    /// <summary>
    /// What happens depends on the route's state. A free route is checked with CheckStartBuilding,
    /// and the result is used as a boolean. On success the build window opens; on failure an info
    /// window shows the message and the fix action that the check supplied. Building and upgrading
    /// routes both open the rapid window, and other states do nothing.
    /// </summary>
    private void OnRoadButtonClick(UICityShield shield)
    {
        if (shield.Route.State == RouteState.Free)
        {
            CheckResult startBuildingResult = shield.Route.CheckStartBuilding();
            if (startBuildingResult)
            {
                WindowsManager.Instance.OpenWindow("UIRouteBuildWindow", shield.Route);
            }
            else
            {
                var data = new UIInfoWindow.ContextData();
                data.m_Message = startBuildingResult.m_Message;
                data.m_ButtonText = startBuildingResult.m_FixActionMessage;
                data.m_ButtonAction = startBuildingResult.m_FixAction;
                WindowsManager.Instance.OpenWindow("UIInfoWindow", data, true);
            }
        }
        else if (shield.Route.State == RouteState.Building)
        {
            WindowsManager.Instance.OpenWindow("UIRapidWindow", shield.Route);
        }
        else if (shield.Route.State == RouteState.Upgrading)
        {
            WindowsManager.Instance.OpenWindow("UIRapidWindow", shield.Route);
        }
    }

    /// <summary>
    /// When the route has a contract, a watching contract opens the rapid contract window and one
    /// waiting for close is collected; other contract states do nothing. Without a contract the
    /// shield becomes the selected destination. Clicking the shield that is already selected does
    /// nothing.
    /// </summary>
    void OnCityButtonClick(UICityShield shield)
    {
        var contract = ContractManager.Instance.GetContract(shield.Route.Id);
        if (contract != null)
        {
            if (contract.State == ContractState.Watching)
            {
                WindowsManager.Instance.OpenWindow("UIRapidContractWindow", contract);
            }
            else if(contract.State == ContractState.WaitingForClose)
            {
                CollectContract(contract);
         
            }
        }
        else
        {
            if (shield.Destination != m_CurrentDestinationNode)
            {
                m_CurrentDestinationNode = shield.Destination as IRouteNode;

                // Lights only the shields whose destination matches the new selection, then
                // rebuilds the contract panels for it.
                foreach (var connection in m_CityInfoList)
                {
                    if (connection.m_CityShield.Destination != m_CurrentDestinationNode)
                    {
                        connection.m_CityShield.IsOn = false;
                    }
                    else
                    {
                        connection.m_CityShield.IsOn = true;
                    }
                }

                m_contractPanelsItemData = GetContractPanelsData();
                m_contractContainer.Initialize(m_contractPanelsItemData);
            }
        }
    }

    /// <summary>
    /// A disabled panel sends the player into the upgrade flow instead; the null sender is never
    /// read by OnUpgradeButtonClicked.
    /// </summary>
    private void OnStartButtonClicked(UIContractPanelBig contractPanel)
    {
        if (contractPanel.ContractPanelItemData.IsDisabled)
        {
            OnUpgradeButtonClicked(null);
        }
        else
        {
            ExecuteContract(contractPanel.ContractPanelItemData.Contract, contractPanel.TransportProfileCurrent);
        }
    }

    /// <summary>
    /// Does nothing when no route reaches the selected destination, and refuses with a message when
    /// that route already carries a contract.
    /// </summary>
    private void OnTransportButtonClicked(UIContractPanelBig obj)
    {
        var route = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
        if (route == null)
        {
            return;
        }
        if (ContractManager.Instance.GetContract(route.Id) == null)
        {
            ShowTransportWindow(obj.ContractPanelItemData.Contract);
        }
        else
        {
            UiUtility.ShowMessageLocalized("mine_is_busy_with_contract");
        }
    }

    /// <summary>
    /// Callers make sure a route to the selected destination exists first, since route.Id is read
    /// here without a check.
    /// </summary>
    void ShowTransportWindow(Contract activeContract, TransportEngine selectedEngine = null)
    {
        var route = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
        List<Contract> contracts = new List<Contract>();
        foreach (var data in m_contractPanelsItemData)
        {
            // Only contracts at or below the mine's level are offered, up to CONTRACTS_COUNT_MAX.
            // For a level-2 mine with panels at levels 1, 2 and 3, the first two are offered.
            if (data.Contract.ItemData.m_itemLevel <= Mine.ItemData.m_itemLevel)
            {
                contracts.Add(data.Contract);
            }
            if (contracts.Count >= CONTRACTS_COUNT_MAX)
            {
                break;
            }
        }
        // Stays 0 when the destination is not a city.
        int cityItemId = 0;
        if (m_CurrentDestinationNode is CityLogic)
        {
            cityItemId = (m_CurrentDestinationNode as CityLogic).CityProfile.m_ItemId;
        }

        var context = new UITransportWindow.Context()
        {
            m_UniqueId = route.Id,
            m_Route = route,
            m_Mine = Mine,
            m_CityItemId = cityItemId,
            m_ActiveContract = activeContract,
            m_Contracts = contracts,
            m_TransportStartReverse = true,
            m_SelectedEngine = selectedEngine
        };

        WindowsManager.Instance.OpenWindow("UITransportWindow", context, true);
    }

    /// <summary>
    /// Builds panel data for up to CONTRACTS_COUNT_MAX contracts in ascending level order. Each one
    /// wraps a new, unregistered Contract tied to the route that reaches the selected destination.
    /// </summary>
    private UIContractPanelItemData[] GetContractPanelsData()
    {
        var results = new List<UIContractPanelItemData>();
        int i = 0;
        var route = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
        foreach (var ci in GetContractsData())
        {
            if (i >= CONTRACTS_COUNT_MAX)
                break;
            
            var contractPanelItemData = new UIContractPanelItemData();
            var cityItemId = (m_CurrentDestinationNode is CityLogic) ? (m_CurrentDestinationNode as CityLogic).CityProfile.m_ItemId : 0;
            var contractData = new ContractData(route, ci, cityItemId, Mine);
            contractPanelItemData.Contract = new Contract(contractData);
            results.Add(contractPanelItemData);
            i++;

            // A contract above the mine's level gets a required-level text and is flagged for
            // upgrade; OnStartButtonClicked routes such disabled panels into the upgrade flow.
            if (ci.m_itemLevel > Mine.ItemData.m_itemLevel)
            {
                contractPanelItemData.DisabledText = LocMan.GetStrFormat("mine_req_level", ci.m_itemLevel);
                contractPanelItemData.Upgrade = true;
            }

            // A locked path overrides the level text and disables the start button. For a level-2
            // mine with a level-3 contract on a locked route, the panel shows the lock message but
            // keeps Upgrade set.
            if (route != null && route.PathLocked)
            {
                contractPanelItemData.DisabledText = LocMan.GetStr("limit_block_item_error");
                contractPanelItemData.IsStartButtonEnabled = false;
                contractPanelItemData.DisabledPanelColor = UIContractPanelItemData.DisabledPanelColorEnum.Green;
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Shows the upgrade pointer only when this mine's ID is in the list; otherwise it cancels the
    /// pending action queue.
    /// </summary>
    public void ShowUpgradeGuidePointerIDs(int[] IDs)
    {
        if (IDs.Contains(Mine.ID))
        {
            ShowUpgradeGuidePointer();
        }
        else
        {
          ActionQueue.CancelActionQueue();
        }
    }

    public void ShowUpgradeGuidePointer()
    {
        // Unity's object-to-bool check skips the pointer when the button is unassigned or
        // destroyed. The pointer is given a 5-second duration, and the coroutine below hides it
        // after the same time.
        if (ActiveTopPanel.m_UpgradeButton)
        {
            GUIManager.Instance.m_Pointer.ShowPointer(ActiveTopPanel.m_UpgradeButton.transform, Vector3.zero,
                m_WindowCamera.GetComponent<Camera>(), this, 5f);
            StartCoroutine(WaitToHideGuidePointer());
        }
    }

    private IEnumerator WaitToHideGuidePointer()
    {
        yield return new WaitForSeconds(5f);
        GUIManager.Instance.m_Pointer.HidePointer(this);
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_010");
    }

    /// <summary>
    /// Camera focus is kept when a contract runs on the selected road, because ExecuteContract has
    /// already moved the focus to the new transport.
    /// </summary>
    protected override void OnClosed()
    {
        UnsubscribeFromContracts();
        if (!IsContractExecutedOnCurrentRoad())
        {
            GameManager.Instance.m_MapCamera.FinishFocusing();
        }
        GUIManager.Instance.ForceHideMapShield(false);

        foreach (var aRouteLogic in Mine.Routes)
        {
            // Puts every route of the mine back to the normal display mode when the window closes.
            aRouteLogic.GetComponent<RouteView>().DisplayMode = RouteDisplayMode.Normal;

        }
        Mine.OnStateChange -= OnMineStateChange;
        Mine.OnResourceChange -= OnResourceChanged;
        Mine.Storage.Change -= OnMineStorageChanged;
        HideGuide();
    }

    /// <summary>
    /// True only when the route reaching the selected destination exists and has a registered
    /// contract.
    /// </summary>
    bool IsContractExecutedOnCurrentRoad()
    {
        var route = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
        if (route != null)
        {
            var contract = ContractManager.Instance.GetContract(route.Id);
            if (contract != null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The window closes itself whenever the mine is waiting for building, building or upgrading,
    /// which applies both on open and on each state change.
    /// </summary>
    private void RefreshWindow()
    {
        HideGuide();
        DisplayBasicInfo();
        DisplayResourceAmount();
        RefreshStorageContent();
        if (Mine.State == MineState.WaitingForBuilding || Mine.State == MineState.Building || Mine.State == MineState.Upgrading)
        {
            Close();
        }
    }

    private void DisplayBasicInfo()
    {
        // The caption shows the localized name followed by the level in brackets, for example
        // "Name (3)". The upgrade button is enabled only when data for the next level exists.
        ActiveTopPanel.SetCaptionText(string.Format("{0} ({1})", LocMan.GetStr(Mine.NameLocalizationKey), Mine.ItemData.m_itemLevel));
        ActiveTopPanel.SetUpgradeButtonEnable(Mine.NextItemData != null);
    }

    private void DisplayResourceAmount()
    {
        // A zero capacity shows a full slider and no recover button, and avoids dividing by zero.
        if (Mine.ResourceCapacity == 0) // seams there are invalid resource mines
        {
            ActiveTopPanel.SetSliderValue(1.0f);
            ActiveTopPanel.SetRecoverButtonVisible(false);
        }
        else
        {
            // the resource remaining
            float fillAmount = Mathf.Clamp01((Mine.ResourceCapacity - Mine.ConsumedResource) /(float) Mine.ResourceCapacity);
            ActiveTopPanel.SetSliderValue(fillAmount);
            ActiveTopPanel.SetRecoverButtonVisible(fillAmount < 0.9f);
        }
    }

    /// <summary>
    /// Returns the first route in list order with the node at either end, or null when none has.
    /// </summary>
    private RouteLogic FindRoadToCity(IEnumerable<RouteLogic> routes, IRouteNode node)
    {
        foreach (var route in routes)
        {
            if (route.HeadNode == node || route.TailNode == node)
            {
                return route;
            }
        }

        return null;
    }

    /// <summary>
    /// With a destination, the mine's available contracts are used; without one, every contract id
    /// in the mine's item data is used. Both lists are sorted by ascending level.
    /// </summary>
    private ContractItem[] GetContractsData()
    {
        if (m_CurrentDestinationNode != null)
        {
            var availableToCityContracts = Mine.GetAvailableContractsData();
            var contracts = new List<ContractItem>(availableToCityContracts).OrderBy(ci => ci.m_itemLevel).ToArray();
            return contracts;
        }
        else
        {
            var contractIds = Mine.ItemData.m_contractIds;
            var contracts = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(contractIds).OrderBy(ci => ci.m_itemLevel).ToArray();
            return contracts;
        }
    }

    private void OnCloseButtonPressed(UIBaseControl obj)
    {
        // Cancelling the action queue stops any scripted sequence waiting on this window.
        ActionQueue.CancelActionQueue();
        Close();
    }

    private void OnMineStateChange(MineLogic mine, MineState state)
    {
        RefreshWindow();
    }

    /// <summary>
    /// Marks the contract complete, then collects the reward, which drops at the mine's position
    /// and sells any excess. The window refreshes only when collection reports success.
    /// </summary>
    private void CollectContract(Contract contract)
    {
        if (contract != null)
        {
            contract.Complete();
            if (ContractRewardUtility.CollectContractReward(contract, ((Component)Mine).transform.position, ContractRewardCollectionDropMode.EmitDrop, ContractRewardCollectionExcessMode.SellExcess))
            {
                RefreshWindow();
            }
        }
    }

    /// <summary>
    /// Logs an error and opens nothing when no rent stock matches the contract. Caption and warning
    /// keys are set only for train and water transport; other types leave the context defaults.
    /// </summary>
    private void ShowRentWindow(Contract contract)
    {
        var rentStockInfo = RentUtility.FindRentStock(contract.ItemData);

        if (rentStockInfo == null)
        {
            Debug.LogErrorFormat("UIMineWindow::Rent stock not found: contract_item_id={0}", contract.ItemData.m_itemId);
            return;
        }

        var contextData = new UIRentWindow.ContextData();
        contextData.m_TransportItem = rentStockInfo.TransportItem;
        contextData.m_WagonItem = rentStockInfo.WagonItem;
        contextData.m_Contract = contract;

        // The rent window calls this back with the chosen profile, which starts the contract
        // through ExecuteRentContract.
        contextData.m_Action = (profile) => { ExecuteRentContract(contract, profile); };
        TransportType transportType = (TransportType)contract.ItemData.m_transportType;

        if (transportType == TransportType.Train)
        {
            contextData.m_WindowCaptionMessageKey = "rent_window_train_caption";
            contextData.m_WindowWarningTextMessageKey = "rent_window_train_warning_text";
        }
        else if (transportType == TransportType.Water)
        {
            contextData.m_WindowCaptionMessageKey = "rent_window_water_caption";
            contextData.m_WindowWarningTextMessageKey = "rent_window_water_warning_text";
        }

        WindowsManager.Instance.OpenWindow("UIRentWindow", contextData);
    }
    /// <summary>
    /// Starts a contract on rented transport. No start price is withdrawn here, and statistics
    /// receive an empty pay. The order of steps and the resource consumption match ExecuteContract.
    /// </summary>
    private void ExecuteRentContract(Contract contract, TransportProfile transportProfile)
    {
        if (transportProfile == null)
        {
            Debug.LogWarning("!!! Cannot start contract. TransportProfile is null !!!");
            return;
        }

        var route = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
        // Passed to CreateTransport as true whenever the mine is not the route's head node.
        var charge = route.HeadNode != Mine;
        var transport = TransportManager.Instance.CreateTransport(route.Id, transportProfile.m_engine, transportProfile.m_wagons, route, contract, charge);
        if (transport != null 
            && transport.Segments[0] != null)
        {
            GameManager.Instance.m_MapCamera.StartFocusing(transport.Segments[0].transform, Vector3.zero, focusZoom: 0.5f);
        }

        contract.ApplyTransport(transportProfile);
        ContractManager.Instance.RegisterContract(contract);
        contract.Execute();

        StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, Drameren.Pay.Empty, 0);
        contract.OnClose += OnCloseContract;
        contract.OnComplete += OnContractComplete;

        // The mine resource consumed is the amount of the first fixed reward item, or the
        // game-money reward when there are no items. For example, money 100 with items [30]
        // consumes 30, while a null or empty item list consumes 100.
        var totalReward = contract.GetFixedReward();
        int mineResource = totalReward.m_GameMoney;
        if (totalReward.m_Items != null)
        {
            var resourcePrice = totalReward.m_Items.FirstOrDefault();
            if (resourcePrice != null)
            {
                mineResource = resourcePrice.m_Amount;
            }
        }
        Mine.ConsumeResource(mineResource);
        if (contract.ItemData.m_transportType == (int)TransportType.Train)
        {
             SoundManager.Instance.PlaySound("sfx_008");
        }
        else
        {
            SoundManager.Instance.PlaySound("sfx_007");
        }
        Close();
    }

    /// <summary>
    /// Runs in two phases. Without a transport profile, it opens a chooser: the rent window when no
    /// free transport exists, no exploit slot is free and rent stock exists, otherwise the
    /// transport window. With a profile it pays, creates the transport and registers the contract.
    /// </summary>
    private void ExecuteContract(Contract contract, TransportProfile transportProfile)
    {
        if (transportProfile == null)
        {
            var route = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
            if (route == null)
            {
                return;
            }
            if (
                !Tools.CheckIfFreeTransportExistsForContract(contract.ItemData) &&
                TransportManager.Instance.ExploitController.GetFreeSlotsCount(route.TransportType) <= 0 &&
                RentUtility.FindRentStock(contract.ItemData) != null)
            {
                ShowRentWindow(contract);
                return;
            }
            ShowTransportWindow(contract);
            return;
        }

        var route2 = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
        if (route2 == null)
        {
            return;
        }
        var price = contract.GetStartPrice();
        Drameren.Pay costsFromStorage;
        Drameren.Pay costsBuy;
        // Splits the start price into the part the mine's storage can cover and the part that must
        // be bought.
        ContractExecuteUtility.SeparateExecutePay(price, this.Mine.Storage, out costsFromStorage, out costsBuy);


        // CheckWithdraw receives a retry callback that repeats this call with the same arguments.
        // Returning false stops here, before storage or currency is touched, so a failed check
        // consumes nothing.
        if (!Tools.CheckWithdraw(costsBuy, "shop_purpose_create_contract", contract.ItemData.m_itemNameKey, () => ExecuteContract(contract, transportProfile), null, Mine))
        {
            return;
        }

        Mine.Storage.Withdraw(costsFromStorage);
        // Reads purchased real money before and after the withdrawal, so statistics can report how
        // much was spent; Abs makes the reported amount non-negative.
        int oldPurchasedMoneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(costsBuy, GameTransactionContextType.contract, contract.ItemData.m_itemId);
        int buyedMoneyRealAmount = Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldPurchasedMoneyReal);
        StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, costsBuy, buyedMoneyRealAmount);

        bool charge = route2.HeadNode != Mine;
        var transport = TransportManager.Instance.CreateTransport(route2.Id, transportProfile.m_engine, transportProfile.m_wagons, route2, contract, charge);
        if (transport != null
            && transport.Segments[0] != null)
        {
            GameManager.Instance.m_MapCamera.StartFocusing(transport.Segments[0].transform, Vector3.zero, focusZoom: 0.5f, focusDurationInSeconds:5f);
        }

        contract.ApplyTransport(transportProfile);
        // Giving the contract its route's id lets GetContract(route.Id) find it, which is how
        // other handlers see the road as busy.
        contract.Id = route2.Id;
        ContractManager.Instance.RegisterContract(contract);
        contract.Execute();
        
        // OnClosed later removes these handlers by looking the contract up through Mine.Routes.
        contract.OnClose += OnCloseContract;
        contract.OnComplete += OnContractComplete;
        
        var totalReward = contract.GetFixedReward();
        int mineResource = totalReward.m_GameMoney;
        if (totalReward.m_Items != null)
        {
            var resourcePrice = totalReward.m_Items.FirstOrDefault();
            if (resourcePrice != null)
            {
                mineResource = resourcePrice.m_Amount;
            }            
        }
        
        Mine.ConsumeResource(mineResource);
        if (contract.ItemData.m_transportType == (int)TransportType.Train)
        {
            SoundManager.Instance.PlaySound("sfx_008");
        }
        else
        {
            SoundManager.Instance.PlaySound("sfx_007");
        }
        Close();
    }

    /// <summary>
    /// Upgrading is refused while the selected destination's route has a contract, or while any
    /// working outgoing route has a contract that is neither Idle nor Closed. After that, a mine
    /// with no next level shows a message, a working mine opens the upgrade window and a decaying
    /// mine is sold. Any other state does nothing.
    /// </summary>
    private void OnUpgradeButtonClicked(UIMineWindowTopPanel sender)
    {
        GUIManager.Instance.m_Pointer.HidePointer(this);

        Contract destinationNodeContract = null;
        if (m_CurrentDestinationNode != null)
        {
            var route = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
            destinationNodeContract = ContractManager.Instance.GetContract(route.Id); 
        }
        if (destinationNodeContract != null)
        {
            UiUtility.ShowMessageLocalized("cannot_upgrade_quarter_contract_started");
            return;
        }
        foreach (var route in Mine.Routes)
        {
            if(route.State != RouteState.Working)
              continue;
            if(route.TailNode != Mine)
              continue;

            var mineContract = ContractManager.Instance.GetContract(route.Id);  
            
            if (mineContract != null && mineContract.State != ContractState.Idle && mineContract.State != ContractState.Closed)
            {
                UiUtility.ShowMessageLocalized("cannot_upgrade_mine_contract_started");
                return;
            }
        }
        if (Mine.NextItemData == null)
        {
            UiUtility.ShowMessageLocalized("max_level_reached");
        }
        else if (Mine.State == MineState.Working)
        {
            WindowsManager.Instance.OpenWindow("UIMineUpgradeWindow", Mine);
        }
        else if (Mine.State == MineState.Decaying)
        {
            Mine.Sell();
            Close();
        }
    }

    /// <summary>
    /// Opens the transport window for the selected road without an active contract or a preselected
    /// engine, using the same level filter and cap as ShowTransportWindow.
    /// </summary>
    void OnTrainOptsButtonClicked(UIBaseControl obj)
    {
        var route = FindRoadToCity(Mine.Routes, m_CurrentDestinationNode);
        if (ContractManager.Instance.GetContract(route.Id) == null)
        {
            List<Contract> contracts = new List<Contract>();
            foreach (var data in m_contractPanelsItemData)
            {
                if (data.Contract.ItemData.m_itemLevel <= Mine.ItemData.m_itemLevel)
                {
                    contracts.Add(data.Contract);
                }
                if (contracts.Count >= CONTRACTS_COUNT_MAX)
                {
                    break;
                }
            }

            var context = new UITransportWindow.Context()
            {
                m_UniqueId = route.Id,
                m_Contracts = contracts,
                m_Route = route,
                m_Mine = Mine,
                m_CityItemId = m_CurrentDestinationNode is CityLogic ? (m_CurrentDestinationNode as CityLogic).CityProfile.m_ItemId : 0,
                m_TransportStartReverse = true,
            };

            WindowsManager.Instance.OpenWindow("UITransportWindow", context, true);
        }
        else
        {
            UiUtility.ShowMessageLocalized("mine_is_busy_with_contract");
        }
    }

    private void OnMineStorageChanged(MapObjectStorage sender)
    {
        RefreshStorageContent();
    }

    /// <summary>
    /// Lists storage items with a positive amount, then appends each fixed id that is missing with
    /// amount 0. For storage {A:5, B:0} and fixed ids [B, C], the result is [A:5, B:0, C:0].
    /// </summary>
    private void RefreshStorageContent()
    {
        var itemPrices = Mine.Storage.Items.Where(arg => (arg.Value > 0)).Select(arg => new ItemPrice(arg.Key, arg.Value)).ToList();

        // add all fixed item ids 
        foreach (var fixedItemId in Mine.Storage.FixedItemIds)
        {
            if (!itemPrices.Any(arg => arg.m_ItemId == fixedItemId))
            {
                itemPrices.Add(new ItemPrice(fixedItemId, 0));
            }
        }

        ActiveTopPanel.SetStorageContent(itemPrices);
    }

    /// <summary>
    /// An empty mine id list means the guide applies to any mine. Requested contract ids are
    /// limited to this mine's contracts, and an empty request means all of them. The queue is
    /// cancelled whenever nothing remains to highlight.
    /// </summary>
    public void ShowContractGuide(HighlightContractInWindowData highlightData)
    {
        if (highlightData == null)
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        if (highlightData.m_MineIds.Count > 0 && !highlightData.m_MineIds.Contains(this.Mine.Id))
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        List<int> _contractItemIds = new List<int>();

        if (highlightData.m_ContractItemIds.Count > 0)
        {
            foreach (var contractIdItem in highlightData.m_ContractItemIds)
            {
                if (this.Mine.ItemData.m_contractIds.Contains(contractIdItem))
                {
                    _contractItemIds.Add(contractIdItem);
                }
            }
        }
        else
        {
            _contractItemIds.AddRange(this.Mine.ItemData.m_contractIds);
        }

        if (_contractItemIds.Count == 0)
        {
            ActionQueue.CancelActionQueue();
            return;
        }
        
        // Picks one contract from the filtered ids based on the mine's level and the highest-level
        // flag; a null result cancels the queue.
        BaseItem contractItem = Tools.SelectContractIdByFromContractsIdList(_contractItemIds, Mine.ItemData.m_itemLevel, highlightData.m_HighlightHighestLevelContract);
        if (contractItem != null)
        {
            ShowGuideExecuteContract(contractItem.m_itemId);
        }
        else
        {
            ActionQueue.CancelActionQueue();
        }
    }

    public void ShowGuideExecuteContract(int contractItemId)
    {
        // Acts only when no guide is active. An id of 0 with no matching panel falls back to the
        // first panel, and the container then scrolls to the requested id.
        if (m_GuideMode == GuideMode.None)
        {
            var contractPanel = ContractContainer.ContractPanels.FirstOrDefault(cp => cp.ContractPanelItemData.Contract.ItemData.m_itemId == contractItemId);
            if (contractPanel == null && contractItemId == 0)
            {
                contractPanel = ContractContainer.ContractPanels.FirstOrDefault();
            }
            if (contractPanel != null)
            {
                m_GuideMode = GuideMode.ExecuteContract;
                ContractContainer.MoveToContractItem(contractItemId, true);
            }
        }
    }

    public void HideGuideExecuteContract()
    {
        if (m_GuideMode == GuideMode.ExecuteContract)
        {
            m_GuideMode = GuideMode.None;
            GUIManager.Instance.m_Pointer.HidePointer(this);
        }
    }

    public void ShowGuideBuildRoute(int routeId)
    {
        // Only records the mode; the pointer is cleared again by HideGuideBuildRoute.
        if (m_GuideMode == GuideMode.None)
        {
            m_GuideMode = GuideMode.BuildRoute;
        }
    }

    public void HideGuideBuildRoute()
    {
        if (m_GuideMode == GuideMode.BuildRoute)
        {
            m_GuideMode = GuideMode.None;
            GUIManager.Instance.m_Pointer.HidePointer(this);
        }
    }

    /// <summary>
    /// Selects the shield for the given route id as if it had been clicked, but only for working
    /// routes.
    /// </summary>
    public void SelectRoute(int routeID)
    {
        var connection = m_CityInfoList.Where(x => x.m_Route.Id == routeID).FirstOrDefault();
        if (connection == null)
        {
            return;
        }
        if (connection.m_Route.State == RouteState.Working)
        {
            OnCityButtonClick(connection.m_CityShield);
        }
    }

    /// <summary>
    /// Every branch leaves the mode at None, and the pointer owned by this window is hidden
    /// whatever the mode was.
    /// </summary>
    public void HideGuide()
    {
        if (m_GuideMode == GuideMode.ExecuteContract)
        {
            HideGuideExecuteContract();
        }
        if (m_GuideMode == GuideMode.BuildRoute)
        {
            HideGuideBuildRoute();
        }
        else
        {
            m_GuideMode = GuideMode.None;
        }
        GUIManager.Instance.m_Pointer.HidePointer(this);
    }

    /// <summary>
    /// Presses UI elements for scripts by sending the event's string value as a Unity SendMessage
    /// to the target button. Returns true only when a target was found.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonExecuteContract:
                // Item id 0 means the contract panel in the container's active slot.
                if (itemId == 0)
                {
                    var contractPanels = m_contractContainer.m_ActiveSlot.GetComponentInChildren<UIContractPanelBig>();
                    contractPanels.m_StartButton.SendMessage(eventIdentifier.GetStringValue());
                    return true;
                }
                else
                {
                    var contractPanels = GetComponentsInChildren<UIContractPanelBig>();
                    foreach (var cp in contractPanels)
                    {
                        if (cp.ContractPanelItemData.Contract.ItemData.m_itemId == itemId)
                        {
                            cp.m_StartButton.SendMessage(eventIdentifier.GetStringValue());
                            return true;
                        }
                    }
                    return false;
                }
            case ComponentId.ButtonUpgrade:
                ActiveTopPanel.m_UpgradeButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            case ComponentId.ButtonCreateNewProfile:
                Debug.LogWarning("ButtonCreateNewProfile " + itemId);
                var contractPanelsUp = GetComponentsInChildren<UIContractPanelBig>();
                for (int i = 0; i < contractPanelsUp.Length; ++i)
                {
                    var cp = contractPanelsUp[i];
                    Debug.LogWarning("UIContractPanelBig " + cp.ContractPanelItemData.Contract.ItemData.m_itemId + " " + (cp.ContractPanelItemData.Contract.ItemData.m_itemId == itemId));
                    if (cp.ContractPanelItemData.Contract.ItemData.m_itemId == itemId)
                    {
                        cp.m_TransportButton.SendMessage(eventIdentifier.GetStringValue());
                        return true;
                    }
                }
                return false;
            case ComponentId.SelectRoad:
                // Matches shields whose destination is a city with the given item id and clicks
                // the first match.
                var button = (from a in m_CityInfoList
                              where (a.m_CityShield.Destination is CityLogic && (a.m_CityShield.Destination as CityLogic).ItemData.m_itemId == itemId)
                              select a).FirstOrDefault();
                if (button != null)
                {
                    OnCityButtonClick(button.m_CityShield);
                    return true;
                }
                return false;
            default:
                return false;
        }
    }
}
