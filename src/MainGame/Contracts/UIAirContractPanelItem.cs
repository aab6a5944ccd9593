/*
 * Shows one air-transport contract as a panel whose layout and main button depend on the
 * contract's state. Init binds the contract and listens for its completion so the panel refreshes
 * itself; Refresh picks which info blocks are visible and what the start button says. Clicks on
 * the start button are only forwarded through OnStartButtonClick, so the listener decides what to
 * do, reading Contract and the IsNoTransport and IsNoSlots flags that Refresh sets. Update keeps
 * the remaining-time label ticking while the contract runs.
 */
using System;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIAirContractPanelItem : MonoBehaviour, IDefaultButtonContainer
{
    [SerializeField]
    private UIGridPlus m_startResourcesList;
    [SerializeField]
    private UIGridPlus m_rewardResourcesList;
    [SerializeField]
    private UIGridPlus m_workingResourcesList;
    [SerializeField]
    private UIBaseButton m_infoButton;
    [SerializeField]
    private UILabel m_contractNameLabel;
    [SerializeField]
    private UILabel m_timeLabel;
    [SerializeField]
    private UILabel m_rewardCaptionLabel;
    [SerializeField]
    private UISprite m_highlightGuide;
    [SerializeField]
    private GameObject m_resourceItemPrefab;
    [SerializeField]
    private GameObject m_RewardResourceItemPrefab;
    [SerializeField]
    private GameObject m_StartResourceItemPrefab;

    public UIContractBaseInfo m_contractBaseInfo;
    public UIContractWorkingInfo m_contractWorkingInfo;
    public UIContractRestartInfo m_contractRestartingInfo;

    public GameObject m_UnavailablePanel;
    public UILabel m_UnavailablePanelLabel;

    public UIBaseButton m_RestartButton;
    public UIPanelButton m_StartButton;

    #region Events

    public event Action<UIAirContractPanelItem> OnStartButtonClick;
    public event Action<Contract> OnSpeedUpRestarting;
    public event Action<Contract> OnSpeedUpContract;
    public event Action<ContractItem> OnStartContract;
    public event Action<Contract> OnCollectContract;

    #endregion


    #region SystemMethods

    /// <summary>
    /// The restart and info buttons are optional in the prefab, but the start button must be
    /// assigned.
    /// </summary>
    void Awake()
    {
        if (m_RestartButton != null)
        {
            m_RestartButton.OnButtonClick += OnRestartButtonClicked;
        }
        if (m_infoButton != null)
        {
            m_infoButton.OnButtonClick += OnInfoButton;
        }
        m_StartButton.OnButtonClick += OnStartButton;
    }

    void OnDestroy()
    {
        if (m_RestartButton != null)
        {
            m_RestartButton.OnButtonClick -= OnRestartButtonClicked;
        }
        // Contract is null if Init was never called, hence the check before detaching.
        if (Contract != null)
            Contract.OnComplete -= OnContractComplete;
        m_StartButton.OnButtonClick -= OnStartButton;
        Clean();
    }

    #endregion

    #region Properties

    public bool HighlightGuide
    {
        get
        {
            return m_highlightGuide.gameObject.activeSelf;
        }
        set
        {
            m_highlightGuide.gameObject.SetActive(value);
        }
    }

    public Contract Contract { get; private set; }

    /// <summary>
    /// Both flags are cleared at the start of each Refresh and set only in the idle, no-transport
    /// branch, at most one of them at a time.
    /// </summary>
    public bool IsNoTransport { get; set; } //был ли показан интерфейс доступности транспорта
    public bool IsNoSlots { get; set; } //был ли показан интерфейс доступного выделения доп. слотов

    #endregion

    #region IDefaultButtonContainer implementation

    public UIBaseButton DefaultButton { get { return m_StartButton; } }

    #endregion

    #region Methods

    /// <summary>
    /// Drops every outside subscriber of the start, speed-up and collect events, and stops
    /// listening for completion unless the contract is idle.
    /// </summary>
    public void Clean()
    {
        OnStartContract = null;
        OnSpeedUpContract = null;
        OnCollectContract = null;
        if(Contract != null && Contract.State != ContractState.Idle)
            Contract.OnComplete -= OnContractComplete;
    }

    /// <summary>
    /// The previous contract's completion handler is removed before switching, so a contract no
    /// longer shown cannot refresh this panel; the new one is listened to only while neither idle
    /// nor closed.
    /// </summary>
    public void Init(UIContractPanelItemData contractPanelItemData)
    {
        m_contractPanelData = contractPanelItemData;

        if (Contract != null)
            Contract.OnComplete -= OnContractComplete;
        Contract = m_contractPanelData.Contract;
        if (Contract.State != ContractState.Idle && Contract.State != ContractState.Closed)
        {
            Contract.OnComplete += OnContractComplete;
        }
        Refresh();
    }

    public void Refresh()
    {
        IsNoTransport = false;
        IsNoSlots = false;
        //получаем все доступные транспортные средства данного вида
        if (Contract.State == ContractState.Idle)
        {
            // A usable engine must be an air type, not occupied, not broken, exploitable, and
            // listed by id among the contract's allowed transports.
            TransportEngine[] engines = TransportManager.Instance.Engines.Where(t => t.ItemData.m_transportType == TransportType.Air
                                                 && !t.Occupied
                                                 && !t.Broken
                                                 && t.Exploitable
                                                 && Contract.ItemData.m_transportIds.Any(ct => ct == t.ItemData.m_itemId)).ToArray();
            // With no usable engine the panel shows the base info with an unavailable notice and
            // hides restart; the button then offers either an extra slot or crafting.
            if (engines.Length == 0)
            {
                //нет доступного транспорта
                m_contractWorkingInfo.gameObject.SetActive(false);
                m_contractBaseInfo.gameObject.SetActive(true);
                m_contractRestartingInfo.gameObject.SetActive(false);
                m_RestartButton.gameObject.SetActive(false);
                m_UnavailablePanel.gameObject.SetActive(true);

                m_contractBaseInfo.Init(Contract);
                m_UnavailablePanelLabel.text = LocMan.GetStr("no_available_air_transport");
                // When no air slot is free (count zero or less), the gold rent button is shown and
                // IsNoSlots is set; otherwise a slot exists but no vehicle, so IsNoTransport is
                // set and the button offers crafting.
                if (TransportManager.Instance.ExploitController.GetFreeSlotsCount(TransportType.Air) <= 0)
                {
                    //нет доступных слотов
                    IsNoSlots = true;
                    //меняем кнопку на дополнительный слот
                    m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Gold, LocMan.GetStr("rent_button")));
                }
                else
                {
                    IsNoTransport = true;
                    m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr("craft_btn")));
                }
            }
            else
            {
                //есть доступный транспорт
                m_contractWorkingInfo.gameObject.SetActive(false);
                m_contractBaseInfo.gameObject.SetActive(true);
                m_contractRestartingInfo.gameObject.SetActive(false);
                m_RestartButton.gameObject.SetActive(true);
                m_UnavailablePanel.gameObject.SetActive(false);

                // A usable engine exists, so the contract can start: the green start button is
                // shown and the restart button becomes visible.
                m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Green, LocMan.GetStr("start_contract_label")));
                m_contractBaseInfo.Init(Contract);
            }
        }
        else if (Contract.State == ContractState.Restarting)
        {
            // Restarting shows the base info with the restart info on top and a speed-up button.
            m_contractWorkingInfo.gameObject.SetActive(false);
            m_contractBaseInfo.gameObject.SetActive(true);
            m_contractRestartingInfo.gameObject.SetActive(true);
            m_contractBaseInfo.Init(Contract);
            m_UnavailablePanel.gameObject.SetActive(false);
            
            m_RestartButton.gameObject.SetActive(false);
            m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr("speedup_button_simple")));
            m_contractRestartingInfo.Init(Contract);
        }
        else if (Contract.State == ContractState.WaitingForClose)
        {
            // Waiting to be closed shows the working info, and the button takes the
            // create-transport label.
            m_contractWorkingInfo.gameObject.SetActive(true);
            m_contractBaseInfo.gameObject.SetActive(false);
            m_contractRestartingInfo.gameObject.SetActive(false);
            m_UnavailablePanel.gameObject.SetActive(false);
            
            m_RestartButton.gameObject.SetActive(false);
            m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr("create_transport_button_label")));
            m_contractWorkingInfo.Init(Contract);
        }
        else
        {
            // Any other state, such as Working, shows the working info with a speed-up button.
            m_contractWorkingInfo.gameObject.SetActive(true);
            m_contractBaseInfo.gameObject.SetActive(false);
            m_contractRestartingInfo.gameObject.SetActive(false);
            m_UnavailablePanel.gameObject.SetActive(false);
            
            m_RestartButton.gameObject.SetActive(false);
            m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr("speedup_button_simple")));
            m_contractWorkingInfo.Init(Contract);
        }

        if (m_contractNameLabel != null)
        {
            m_contractNameLabel.text = LocMan.GetStr(Contract.ItemData.m_itemNameKey);
        }
    }

    #endregion

    #region Private members

    private UIContractPanelItemData m_contractPanelData;

    private void OnContractComplete(Contract contract)
    {
        Refresh();
    }

    void OnRestartButtonClicked(UIBaseControl obj)
    {
        // Only AirContract instances can restart; for any other contract type the click does
        // nothing.
        var contract = Contract as AirContract;
        if (contract != null)
        {
            contract.RestartContract();
            Refresh();
        }
    }

    void Update()
    {
        // The label updates each frame only while the contract is neither idle, closed nor waiting
        // to close; for example 3725 remaining seconds become a span of 1 hour 2 minutes 5 seconds
        // before formatting.
        if (Contract.State != ContractState.Idle && Contract.State != ContractState.Closed && Contract.State != ContractState.WaitingForClose)
        {
            m_timeLabel.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(Contract.RemainingTime));
        }
    }

    void OnInfoButton(UIBaseControl obj)
    {
        WindowsManager.Instance.OpenWindow("UIContractInfoWindow", Contract.ItemData, false, false);
    }

    private void OnStartButton(UIBaseControl obj)
    {
        // The null check avoids invoking an event with no listeners, which would throw.
        if (OnStartButtonClick != null)
        {
            OnStartButtonClick(this);
        }
    }

    #endregion
}
