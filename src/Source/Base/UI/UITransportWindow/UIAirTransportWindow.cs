/*
 * Window that lists the air contracts of one category for a quarter and lets the player pick an
 * engine and start, speed up or collect contracts. OnOpened subscribes to controls and to contract
 * and transport manager events, and OnClosed removes the manager subscriptions. Handlers and focus
 * only set m_PendingRefreshFlag; LateUpdate then runs one Refresh, which reloads contracts,
 * rebuilds panels, updates the counter and applies the selected engine to idle contracts. OnOpened
 * does not set the flag itself, so the list is first built once focus or an event sets it. The
 * start button is routed by panel state: missing transport opens crafting, missing slots offers
 * renting, and otherwise the contract is started, sped up or its reward collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIAirTransportWindow : UIBaseWindow, ITestScriptEntity {
    public GameObject m_AirContractItemPrefab;

    public UIBaseButton m_CloseButton;
    public UIListView m_SelectionListView;
    public UIBaseButton m_ScrollLeft;
    public UIBaseButton m_ScrollRight;

    public UILabel m_AirTransportAmountLabel;

    public UIAirTransportWindowEngineSelector m_EngineSelectionWidget;

    public UICheckbox m_ContractTypeCrystalCheckbox;
    public UICheckbox m_ContractTypeAdminCheckbox;
    public UICheckbox m_ContractTypeDetailsCheckbox;

    /// <summary>
    /// Set by handlers and cleared in LateUpdate, so several events in one frame cause a single
    /// rebuild.
    /// </summary>
    private bool m_PendingRefreshFlag;
    /// <summary>
    /// Starts as Crystal each time the window opens.
    /// </summary>
    private AirContractCategory m_SelectedContractCategory;
    /// <summary>
    /// Contracts of the selected category, sorted by sortIndex; panels are created one per contract
    /// in the same order.
    /// </summary>
    private List<Contract> m_Contracts = new List<Contract>();
    private List<UIAirContractPanelItem> m_ContractPanels = new List<UIAirContractPanelItem>();
    private BaseQuarterLogic m_QuarterLogic;
	/// <summary>
	/// Active air contract item for the selected category, or null when there is none. It feeds the
	/// engine selector and the transport lookup when transport is missing.
	/// </summary>
	private ContractItem m_ContractItem;

    public List<UIAirContractPanelItem> ContractPanels { get { return m_ContractPanels; } }

    protected override void OnOpened(object context) {
        // The quarter supplies the slot index and the city id used in RefreshData.
        m_QuarterLogic = context as BaseQuarterLogic;

        m_SelectionListView.SetWindow(this);
        m_WindowCamera.m_disableClear = true;
        m_SelectedContractCategory = AirContractCategory.Crystal;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_ScrollLeft.OnButtonClick += OnScrollLeftButtonClicked;
        m_ScrollRight.OnButtonClick += OnScrollRightButtonClicked;
        m_ContractTypeCrystalCheckbox.OnStateChangeAction += OnContractTypeCheckboxSelectionChanged;
        m_ContractTypeAdminCheckbox.OnStateChangeAction += OnContractTypeCheckboxSelectionChanged;
        m_ContractTypeDetailsCheckbox.OnStateChangeAction += OnContractTypeCheckboxSelectionChanged;
        m_EngineSelectionWidget.SelectedItemChange += OnSelectedEngineChanged;

        var contractManager = ContractManager.Instance;
        if ( contractManager ) {
            contractManager.OnContractExecuted += OnContractChanged;
            contractManager.OnContractExecutionCompleted += OnContractChanged;
            contractManager.OnContractCompleted += OnContractChanged;
            contractManager.ContractAccelerated += OnContractChanged;
            contractManager.ContractClosed += OnContractChanged;
        }

        var transportManager = TransportManager.Instance;
        if ( transportManager ) {
            transportManager.OnTransportRegister += OnTransportChanged;
            transportManager.OnTransportUnRegister += OnTransportChanged;
            transportManager.OnEngineRegister += OnEnginesChanged;
            transportManager.OnEngineUnregister += OnEnginesChanged;
            transportManager.ExploitController.Change += OnExploitControllerChanged;
        }
    }

    /// <summary>
    /// Removes the same manager handlers that OnOpened added, before the base class closes the
    /// window.
    /// </summary>
    protected override void OnClosed() {
        var contractManager = ContractManager.Instance;
        if ( contractManager ) {
            contractManager.OnContractExecuted -= OnContractChanged;
            contractManager.OnContractExecutionCompleted -= OnContractChanged;
            contractManager.OnContractCompleted -= OnContractChanged;
            contractManager.ContractAccelerated -= OnContractChanged;
            contractManager.ContractClosed -= OnContractChanged;
        }

        var transportManager = TransportManager.Instance;
        if ( transportManager ) {
            transportManager.OnTransportRegister -= OnTransportChanged;
            transportManager.OnTransportUnRegister -= OnTransportChanged;
            transportManager.OnEngineRegister -= OnEnginesChanged;
            transportManager.OnEngineUnregister -= OnEnginesChanged;
            transportManager.ExploitController.Change -= OnExploitControllerChanged;
        }

        base.OnClosed();
    }

    protected override void OnFocused() {
        base.OnFocused();
        // The rebuild is deferred to LateUpdate instead of running here.
        m_PendingRefreshFlag = true;
    }

    /// <summary>
    /// Only a checkbox turning on counts. Picking the category that is already selected does not
    /// set the flag.
    /// </summary>
    private void OnContractTypeCheckboxSelectionChanged(UICheckbox sender, bool selected) {
        if ( !selected ) {
            return;
        }

        if ( sender == m_ContractTypeAdminCheckbox ) {
            if ( m_SelectedContractCategory != AirContractCategory.Admin ) {
                m_SelectedContractCategory = AirContractCategory.Admin;
                m_PendingRefreshFlag = true;
            }
        } else if ( sender == m_ContractTypeCrystalCheckbox ) {
            if ( m_SelectedContractCategory != AirContractCategory.Crystal ) {
                m_SelectedContractCategory = AirContractCategory.Crystal;
                m_PendingRefreshFlag = true;
            }
        }
        else if (sender == m_ContractTypeDetailsCheckbox) {
            if (m_SelectedContractCategory != AirContractCategory.Details) {
                m_SelectedContractCategory = AirContractCategory.Details;
                m_PendingRefreshFlag = true;
            }
        }
    }

    private void OnEnginesChanged(TransportEngine engine) {
        // Only air engines affect this window.
        if ( engine.Type == TransportType.Air ) {
            m_PendingRefreshFlag = true;
        }
    }

    private void OnTransportChanged(TransportLogic transport) {
        if ( transport.Engine.Type == TransportType.Air ) {
            m_PendingRefreshFlag = true;
        }
    }

    private void OnContractChanged(ContractManager manager, Contract contract) {
        // Changes to non-air contracts are ignored.
        if ( contract is AirContract ) {
            m_PendingRefreshFlag = true;
        }
    }

    private void OnExploitControllerChanged(){
        m_PendingRefreshFlag = true;
    }

    /// <summary>
    /// A new engine choice is applied right away to the existing panels, without a full rebuild.
    /// </summary>
    private void OnSelectedEngineChanged(UIAirTransportWindowEngineSelector sender, object selectedItem) {
        RefreshTransportInContracts();
    }

    /// <summary>
    /// Only idle contracts get the selected engine; contracts already running keep their transport.
    /// If the selection is not a TransportEngine, null is applied.
    /// </summary>
    private void RefreshTransportInContracts() {
        foreach ( var panel in m_ContractPanels ) {
            if ( panel != null && panel.Contract != null && panel.Contract.State == ContractState.Idle ) {
                panel.Contract.ApplyTransport(m_EngineSelectionWidget.SelectedItem as TransportEngine, null);
                panel.Refresh();
            }
        }
    }

    private void OnScrollLeftButtonClicked(UIBaseControl obj) {
        // The left button scrolls the list up and the right button scrolls it down.
        m_SelectionListView.ScrollUp();
    }

    private void OnScrollRightButtonClicked(UIBaseControl obj) {
        m_SelectionListView.ScrollDown();
    }

    private void OnCloseButtonClicked(UIBaseControl obj) {
        Close();
    }

    /// <summary>
    /// RefreshData must run first because it sets m_ContractItem and m_Contracts.
    /// RefreshEngineSelection runs last so the selected engine is applied to the newly created
    /// panels.
    /// </summary>
    private void Refresh() {
        RefreshData();
        RefreshContracts();
        RefreshContractsCounter();
        RefreshEngineSelection();
    }

    private void RefreshData() {
		m_ContractItem = ContractManager.Instance.FindActiveAirContractItem(m_SelectedContractCategory);

        if (m_ContractItem != null) {
            // The slot index is the quarter item's contract amount.
            var slotIndex = m_QuarterLogic.m_item.m_ContractsAmount;
            var cityItemId = m_QuarterLogic.CityScreenLogic.CityLogic.ItemData.m_itemId;
            m_Contracts = ContractManager.Instance.GetOrCreateAirContracts(slotIndex, cityItemId, m_SelectedContractCategory);
            // Sorted by sortIndex ascending, so panels appear in that order.
            m_Contracts.Sort( (x,y) => x.ItemData.m_sortIndex.CompareTo(y.ItemData.m_sortIndex) );
        } else {
            //If there is no contract with such a category (that is bad), make list empty
            Debug.LogError(string.Format("Contract not found for category:{0}", m_SelectedContractCategory));

            m_Contracts.Clear();
        }
    }

    private void RefreshEngineSelection() {
        m_EngineSelectionWidget.SetContractItem( m_ContractItem );
        m_EngineSelectionWidget.Refresh();
        RefreshTransportInContracts();
    }

    private void RefreshContractsCounter() {
        if (m_AirTransportAmountLabel){
            // Counts contracts that are neither Idle nor Closed and shows them against the air
            // slot count, for example "2 / 3".
            int curr = ContractManager.Instance.AirContracts.Count(c=> c.State != ContractState.Idle && c.State != ContractState.Closed);
            m_AirTransportAmountLabel.text = string.Format("{0} / {1}", curr, TransportManager.Instance.ExploitController.GetSlotsCount(TransportType.Air));
        }
    }

    /// <summary>
    /// Every refresh destroys all panels and creates them again, hooking the start handler on each
    /// new panel.
    /// </summary>
    private void RefreshContracts() {
        m_SelectionListView.Clear();

        foreach ( var gameObject in m_ContractPanels ) {
            Destroy(gameObject.gameObject);
        }
        m_ContractPanels.Clear();

        foreach ( var contract in m_Contracts ) {
            var contractPanel = Instantiate(m_AirContractItemPrefab);
            var contractPanelUI = contractPanel.GetComponent<UIAirContractPanelItem>();
            contractPanelUI.Init(new UIContractPanelItemData(contract));
            contractPanelUI.OnStartButtonClick += OnStartContractButtonClicked;

            m_ContractPanels.Add(contractPanelUI);
            m_SelectionListView.AddItem(contractPanel);
        }

        m_SelectionListView.ArrangeItems();
    }

    private void OnStartContractButtonClicked(UIAirContractPanelItem sender) {
        // In both blocked cases the method returns before looking at the contract state.
        if ( sender.IsNoSlots || sender.IsNoTransport ) {
            if ( sender.IsNoTransport ) {
                var transportItems = PrefabData<ItemManager>.Instance.GetItems<TransportItem>(m_ContractItem.m_transportIds);
                // Picks the non-leasehold transport with the lowest sortIndex among the contract
                // item's transport ids; if there is none, no window opens.
                var transportItem = transportItems.OrderBy(x => x.m_sortIndex).FirstOrDefault(x => !x.m_Leasehold);
                if ( transportItem != null ) {
                    var contextData = new UICraftWindow.ContextData();
                    contextData.m_FocusItemId = transportItem.m_itemId;
                    contextData.m_FocusWindowSection = UICraftWindow.WindowSection.Air;
                    WindowsManager.Instance.OpenWindow("UICraftWindow", contextData);
                }
            }
            else if ( sender.IsNoSlots ) {
                // Renting is offered only when the selection is a leasehold TransportItem.
                var transportItem = m_EngineSelectionWidget.SelectedItem as TransportItem;
                if ( transportItem != null && transportItem.m_Leasehold ) {
                    var contextData = new UIRentWindow.ContextData();
                    contextData.m_TransportItem = transportItem;
                    contextData.m_Contract = sender.Contract;
                    // After renting, the window refreshes and then starts the contract with
                    // whatever engine is selected at that moment.
                    contextData.m_Action = profile => {
                        Refresh();
                        var airContract = sender.Contract as AirContract;
                        var transportEngine = m_EngineSelectionWidget.SelectedItem as TransportEngine;
                        if ( airContract != null && transportEngine != null ) {
                            StartContract(airContract, transportEngine);
                        }
                    };
                    contextData.m_WindowCaptionMessageKey = "rent_window_air_caption";
                    contextData.m_WindowWarningTextMessageKey = "rent_window_air_warning_text";
                    WindowsManager.Instance.OpenWindow("UIRentWindow", contextData, false);
                }
            }
            return;
        }

        // Dispatch by state; any other state does nothing.
        if ( sender.Contract.State == ContractState.Idle ) {
            var airContract = sender.Contract as AirContract;
            var transportEngine = m_EngineSelectionWidget.SelectedItem as TransportEngine;
            if ( airContract != null && transportEngine != null ) {
                StartContract(airContract, transportEngine);
            }
        }
        else if ( sender.Contract.State == ContractState.Executing ) {
            SpeedUpContract(sender.Contract);
        }
        else if ( sender.Contract.State == ContractState.Restarting ) {
            SpeedUpRestarting(sender.Contract);
        }
        else if ( sender.Contract.State == ContractState.WaitingForClose ) {
            CollectReward( sender );
        }
    }

    /// <summary>
    /// On success, the city screen is hidden and the map camera moves to the transport view if
    /// there is one, then the window closes. On failure, the error handler runs, and if it reports
    /// Recovered the same start is tried again, which can lead back to the handler.
    /// </summary>
    private void StartContract(AirContract contract, TransportEngine engine) {
        var optionalError = new OptionalOut<GameError>();
        var result = ContractExecuteUtility.ExecuteAirContract(contract, engine, optionalError);
        if ( result != null ) {
            if ( result.TransportView ) {
                GameManager.Instance.HideCityScreen();
                GameManager.Instance.m_MapCamera.StartFocusing(result.TransportView.transform, Vector3.zero, 0.5f, 5f, true, true);
            }
            Close();
        } else {
            GameErrorHandler.Handle(optionalError.Value, errorHandlingResult => {
                if ( errorHandlingResult == GameErrorHandleResult.Recovered ) {
                    this.StartContract(contract, engine);
                }
            });
        }
    }

    private void SpeedUpContract(Contract contract) {
        // The window closes before the speed-up window opens.
        Close();
        WindowsManager.Instance.OpenWindow("UIRapidContractWindow", contract);
    }
    
    private void SpeedUpRestarting(Contract contract) {
        WindowsManager.Instance.OpenWindow("UIRapidWindow", contract);
    }

    private void CollectReward(UIAirContractPanelItem panel) {
        // The start button's position is converted from the window camera to the main camera so
        // the reward effect starts where the button appears on screen.
        var fxStartPos = Tools.ConvertFromOneCameraToAnother(WindowCamera, GameManager.Instance.MainCamera, panel.m_StartButton.transform.position);
        ContractRewardUtility.CollectContractReward(panel.Contract, fxStartPos);
    }

    void LateUpdate() {
        // The flag is cleared after Refresh, so a flag set during Refresh is lost.
        if ( m_PendingRefreshFlag ) {
            Refresh();
            m_PendingRefreshFlag = false;
        }
    }

    /// <summary>
    /// Returns false for every event.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId) {
        return false;
    }

    /// <summary>
    /// Ids 0, 1 and 2 select the crystal, admin and details checkboxes, and several can be shown at
    /// once. A guide is shown only if that checkbox has a BaseGuide component.
    /// </summary>
    public void ShowAirGuide(int[] IDs) {
        if ( IDs.Contains(0) ){
            var guide = m_ContractTypeCrystalCheckbox.GetComponent<BaseGuide>();
            if ( guide ) {
                guide.ShowGuide();
            }
        }
        if (IDs.Contains(1)) {
            var guide = m_ContractTypeAdminCheckbox.GetComponent<BaseGuide>();
            if (guide) {
                guide.ShowGuide();
            }
        }
        if (IDs.Contains(2)) {
            var guide = m_ContractTypeDetailsCheckbox.GetComponent<BaseGuide>();
            if (guide) {
                guide.ShowGuide();
            }
        }
    }
}
