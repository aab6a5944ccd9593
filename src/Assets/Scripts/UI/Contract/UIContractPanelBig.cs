/*
 * Shows one contract as a large card with its availability, the transport that would run it, its
 * start cost, its rewards, and a start button whose label and color follow the contract state.
 * Initialize stores the panel data, sets up the parts that do not change, then subscribes to
 * inventory and transport manager events. Each of those events calls Refresh, so the card follows
 * fleet and inventory changes. Refresh chooses a transport profile and applies it to the contract.
 * The start, reward and contract sub-panels then redraw from that contract. Button clicks leave
 * the card through OnStartClick and OnTransportClick.
 */
using UnityEngine;
using System;
using System.Linq;

public class UIContractPanelBig : MonoBehaviour, IDefaultButtonContainer
{
    /// <summary>
    /// Raised with this panel when the transport button is clicked, the contract is not disabled,
    /// and the transport disable panel is hidden.
    /// </summary>
    public event Action<UIContractPanelBig> OnTransportClick;
    /// <summary>
    /// Raised only when the start button is clicked and the panel data allows starting.
    /// </summary>
    public event Action<UIContractPanelBig> OnStartClick;

    public UIPanelButton m_StartButton;
    public UIContractTransportInfo m_TranportPanel;
    public UIContractInfo m_ContractPanel;
    public UIContractStartInfo m_ContractStartInfo;
    public UIContractRewardInfo m_ContractRewardInfo;
    public GameObject m_UnavailablePanel;
    public UILabel m_UnavailableText;
    public UIBaseButton m_TransportButton;
    public UIBaseImage m_TransportIcon;
    public UILabel m_TransportLabel;
    public GameObject m_TransportDisablePanel;
    public GameObject m_WarningMessageObject;
    public UILabel m_WarningMessageLabel;
    public UILabel m_StartButtonLabel;
    public GameObject m_StartButtonBackgroundOn;
    public GameObject m_StartButtonBackgroundOff;
    public UISprite m_UnavailableBackground;
    public Color m_ColorRed;
    public Color m_ColorGreen;

    [SerializeField]
    private UISpriteSlider m_DurabilityBar;
    public UISpriteSlider DurabilityBar { get { return m_DurabilityBar; } }

    /// <summary>
    /// Profile picked by the last UpdateTransportInfo call; null when no profile could be found for
    /// the contract.
    /// </summary>
    public TransportProfile TransportProfileCurrent { get; private set; }
    public UIContractPanelItemData ContractPanelItemData { get; private set; }

    /// <summary>
    /// The start button is the container's default button, so code holding the container can reach
    /// and press it.
    /// </summary>
    public UIBaseButton DefaultButton
    {
        get
        {
            return m_StartButton;
        }
    }

    /// <summary>
    /// The button handlers are attached once for the component's lifetime, unlike the manager
    /// handlers that Initialize renews on each call.
    /// </summary>
    private void Awake()
    {
        m_StartButton.OnButtonClick += OnStartButtonClick;
        m_TransportButton.OnButtonClick += OnTransportButtonClick;
    }

    /// <summary>
    /// The manager singletons are null-checked before handlers are removed, since either may
    /// already be gone when the panel is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        var inventoryManager = InventoryManager.Instance;
        if(inventoryManager != null)
            inventoryManager.OnItemAdd -= OnInventoryItemAdded;

        var transportManager = TransportManager.Instance;
        if(transportManager != null)
        {
            transportManager.OnTransportUnRegister -= OnTransportUnregistered;
            transportManager.OnEngineUnregister -= OnEngineUnregistered;
            transportManager.OnWagonUnregister -= OnWagonUnregistered;
        }
    }

    /// <summary>
    /// Must run before Refresh or any click, because those read ContractPanelItemData without
    /// checking for null.
    /// </summary>
    public void Initialize(UIContractPanelItemData contractData)
    {
        ContractPanelItemData = contractData;
        // A disabled contract shows the unavailable panel with its text and hides the transport
        // button; an enabled one does the opposite.
        if (contractData.IsDisabled)
        {
            m_UnavailablePanel.SetActive(true);
            m_TransportButton.gameObject.SetActive(false);
            m_UnavailableText.text = contractData.DisabledText;

            // Disabled colors other than Red and Green leave the background color as it was.
            if (m_UnavailableBackground != null)
            {
                if (contractData.DisabledPanelColor == UIContractPanelItemData.DisabledPanelColorEnum.Red)
                {
                    m_UnavailableBackground.color = m_ColorRed;
                }
                else if (contractData.DisabledPanelColor == UIContractPanelItemData.DisabledPanelColorEnum.Green)
                {
                    m_UnavailableBackground.color = m_ColorGreen;
                }
            }
        }
        else
        {
            m_UnavailablePanel.SetActive(false);
            m_TransportButton.gameObject.SetActive(true);
        }

        if (ContractPanelItemData.IsStartButtonEnabled)
        {
            m_StartButtonBackgroundOn.SetActive(true);
            m_StartButtonBackgroundOff.SetActive(false);
        }
        else
        {
            m_StartButtonBackgroundOn.SetActive(false);
            m_StartButtonBackgroundOff.SetActive(true);
        }

        Refresh();

        var inventoryManager = InventoryManager.Instance;
        var transportManager = TransportManager.Instance;

        // cleanup event handlers to no register them twice
        inventoryManager.OnItemAdd -= OnInventoryItemAdded;
        transportManager.OnTransportUnRegister -= OnTransportUnregistered;
        transportManager.OnEngineUnregister -= OnEngineUnregistered;
        transportManager.OnWagonUnregister -= OnWagonUnregistered;

        // The handlers were removed just above, and removing a handler that is not attached does
        // nothing. So repeated Initialize calls leave exactly one subscription to each event.
        inventoryManager.OnItemAdd += OnInventoryItemAdded;

        transportManager.OnTransportUnRegister += OnTransportUnregistered;
        transportManager.OnEngineUnregister += OnEngineUnregistered;
        transportManager.OnWagonUnregister += OnWagonUnregistered;
    }

    /// <summary>
    /// These handlers ignore their arguments and redraw the whole card, so any fleet or inventory
    /// change reruns transport selection and the sub-panel refreshes.
    /// </summary>
    void OnWagonUnregistered(TransportWagon obj)
    {
        Refresh();
    }

    void OnEngineUnregistered(TransportEngine obj)
    {
        Refresh();
    }

    void OnTransportUnregistered(TransportLogic obj)
    {
        Refresh();
    }

    void OnInventoryItemAdded(InventorySlot arg1, int arg2)
    {
        Refresh();
    }

    /// <summary>
    /// UpdateTransportInfo runs first because it applies the chosen profile to the contract. The
    /// start, reward and contract sub-panels then refresh from a contract that already carries that
    /// transport.
    /// </summary>
    public void Refresh()
    {
        UpdateTransportInfo();
        UpdateStartInfo();
        UpdateRewardInfo();
        m_ContractPanel.Refresh(ContractPanelItemData);
    }

    private void UpdateTransportInfo()
    {
        // Label order for disabled contracts: Upgrade wins over Build, Build wins over Show, and
        // otherwise the plain start label is used; all of them are green.
        if (ContractPanelItemData.IsDisabled)
        {
            if (ContractPanelItemData.Upgrade)
            {
                m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Green, LocMan.GetStr("start_upgrade")));
            }
            else if (ContractPanelItemData.Build)
            {
                m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Green, LocMan.GetStr("start_build")));
            }
            else if (ContractPanelItemData.Show)
            {
                m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Green, LocMan.GetStr("show_btn")));
            }
            else
            {
                m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Green, LocMan.GetStr("industrial_contract_start_label")));
            }
        }
        else
        {
            var contractItem = ContractPanelItemData.Contract.ItemData;
            var transportType = (TransportType)ContractPanelItemData.Contract.ItemData.m_transportType;

            // The gold rent label appears only when three things all hold: no free transport fits
            // the contract, the free exploitation slots for its transport type number 0 or fewer,
            // and a rent stock exists for the contract item. If one free slot remains, the green
            // start label is shown instead.
            bool result = Drameren.Tools.CheckIfFreeTransportExistsForContract(ContractPanelItemData.Contract.ItemData);

            if (!result && TransportManager.Instance.ExploitController.GetFreeSlotsCount(transportType) <= 0 && RentUtility.FindRentStock(contractItem) != null)
            {
                m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Gold, LocMan.GetStr("rent_button")));
            }
            else
            {
                m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Green, LocMan.GetStr("industrial_contract_start_label")));
            }
        }

        // A start button that is not enabled always ends with the plain green start label,
        // replacing any upgrade, build, show or rent label chosen above.
        if (!ContractPanelItemData.IsStartButtonEnabled)
        {
            m_StartButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Green, LocMan.GetStr("industrial_contract_start_label")));
        }

        if (ContractPanelItemData.Contract.ItemData.m_transportType == (int)TransportType.Train)
        {
            m_TransportDisablePanel.gameObject.SetActive(false);
        }
        else if (ContractPanelItemData.Contract.ItemData.m_transportType == (int)TransportType.Ship)
        {
            m_TransportDisablePanel.gameObject.SetActive(false);
        }

        // GetTransportProfiles fills errors. It is read later only when no profile was found for a
        // train contract.
        var errors = TransportManager.GetTransportProfileError.None;
        var transportProfiles = TransportManager .Instance.GetTransportProfiles(ContractPanelItemData.Contract.ItemData, out errors).ToArray();
        
        // Selection falls through in order. On the Christmas location it first takes the profile
        // whose engine has item id 2618. Next comes the helper's pick by capacity, price and
        // speed, then the first profile. Otherwise the result is null.
        TransportProfile transportProfile = null;
        if (GameManager.LocationItemId == Location.CHRISTMAS_ITEM_ID)
            transportProfile = transportProfiles.FirstOrDefault(x => x.m_engine.ItemData.m_itemId == 2618);

        if (transportProfile == null)
            transportProfile = TransportUtility.GetProfileWithMaxCapacityAndSmallestPriceAndFastest(ContractPanelItemData.Contract, transportProfiles);

        if(transportProfile == null)
            transportProfile = transportProfiles.FirstOrDefault();

        TransportProfileCurrent = transportProfile;
        if (TransportProfileCurrent != null)
        {
            m_TransportIcon.TextureId = TransportProfileCurrent.m_engine.ItemData.m_itemId;
            m_TransportLabel.text = LocMan.GetStrFormat("mine_window_train_ready", LocMan.GetStr(TransportProfileCurrent.m_engine.ItemData.m_itemNameKey));

            // A wagon counts as inefficient when its item id is not in the engine's
            // m_EfficientWagonIds. One such wagon is enough to show the warning.
            bool hasInefficientWagons = TransportProfileCurrent.m_wagons.Any(arg => !TransportProfileCurrent.m_engine.ItemData.m_EfficientWagonIds.Contains(arg.ItemData.m_itemId));
            if (hasInefficientWagons)
            {
                m_WarningMessageObject.SetActive(true);
                m_WarningMessageLabel.text = LocMan.GetStr("transport_contains_inefficient_wagon");
            }
            else
            {
                m_WarningMessageObject.SetActive(false);
            }

            // The durability bar is optional. When present, it shows the engine's normalized
            // durability and takes its color from the durability class of that value.
            if (DurabilityBar != null)
                {
                var currentDurability = TransportProfileCurrent.m_engine.GetCurrentDurabilityNormalized();
                {
                    DurabilityBar.Value = currentDurability;
                    DurabilityBar.Color = TransportDamageUtility.CalculateDurabilityClassColor(currentDurability);
                    DurabilityBar.gameObject.SetActive(true);
                }
                }
            
        }
        else
        {
            m_WarningMessageObject.SetActive(false);

            // With no profile, train contracts tell a missing wagon (WagonNotFound) apart from any
            // other error. Ships have a single message. Other transport types keep the previous
            // icon and label.
            if (ContractPanelItemData.Contract.ItemData.m_transportType == (int)TransportType.Train)
            {
                if (errors == TransportManager.GetTransportProfileError.WagonNotFound)
                {
                    m_TransportIcon.TextureId = (int)UiTextureId.WagonSimple;
                    m_TransportLabel.text = LocMan.GetStr("mine_window_no_wagon");
                }
                else
                {
                    m_TransportIcon.TextureId = (int)UiTextureId.NoTrain;
                    m_TransportLabel.text = LocMan.GetStr("mine_window_no_train");
                }
            }
            else if (ContractPanelItemData.Contract.ItemData.m_transportType == (int)TransportType.Ship)
            {
                m_TransportIcon.TextureId = (int)UiTextureId.NoShip;
                m_TransportLabel.text = LocMan.GetStr("mine_window_no_ship");
            }

            if (DurabilityBar != null)
            {
                DurabilityBar.gameObject.SetActive(false);
            }
        }
        // The chosen profile, which may be null, is written into the contract before the start and
        // reward panels read it.
        if (ContractPanelItemData != null && ContractPanelItemData.Contract != null)
        {
            ContractPanelItemData.Contract.ApplyTransport(TransportProfileCurrent);
        }
    }

    /// <summary>
    /// The guide component is optional; without it this call does nothing.
    /// </summary>
    public void ShowStartButtonGuide()
    {
        BaseGuide baseGuide = GetComponent<BaseGuide>();
        if (baseGuide != null)
        {
            baseGuide.ShowGuide(5f);
        }
    }

    public void HideStartButtonGuide()
    {
        BaseGuide baseGuide = GetComponent<BaseGuide>();
        if (baseGuide != null)
        {
            baseGuide.HideGuide();
        }
    }

    private void UpdateStartInfo()
    {
        if (m_ContractStartInfo != null && ContractPanelItemData != null)
        {
            m_ContractStartInfo.Refresh(ContractPanelItemData.Contract);
        }
    }

    private void UpdateRewardInfo()
    {
        if (m_ContractRewardInfo != null && ContractPanelItemData != null)
        {
            m_ContractRewardInfo.Refresh(ContractPanelItemData.Contract);
        }
    }

    /// <summary>
    /// Clicks are ignored while the panel data does not allow starting.
    /// </summary>
    private void OnStartButtonClick(UIBaseControl obj)
    {
        if (ContractPanelItemData.IsStartButtonEnabled)
        {
            if (OnStartClick != null)
            {
                OnStartClick(this);
            }
        }
    }

    private void OnTransportButtonClick(UIBaseControl obj)
    {
        if (ContractPanelItemData.IsDisabled)
        {
            return;
        }

        // While the transport disable panel is active, the click highlights the upgrade for the
        // train or water transport quarter matching the contract's transport type, instead of
        // raising OnTransportClick.
        if (m_TransportDisablePanel.gameObject.activeSelf)
        {
            if (ContractPanelItemData.Contract.ItemData.m_transportType == (int)TransportType.Train)
            {
                Guide.HighlightUpgradeQuarterByQuarterType(QuarterItem.QuarterType.TransportTrain);
            }
            else if (ContractPanelItemData.Contract.ItemData.m_transportType == (int)TransportType.Ship)
            {
                Guide.HighlightUpgradeQuarterByQuarterType(QuarterItem.QuarterType.TransportWater);
            }
        }
        else if (OnTransportClick != null)
        {
            OnTransportClick(this);
        }
    }
}
