/*
 * Shows one built quarter on the city map and keeps its texture, name label, countdown and map
 * shield in step with the quarter's logic. Setup subscribes to the quarter's state and timer,
 * display settings, selection mode, inventory changes and contract events. Disable removes those
 * subscriptions and then clears the quarter reference. Most events lead to RefreshShield, which
 * picks the shield state from selection mode, pending contract rewards, inventory room and quarter
 * state. Shield clicks go through OnClick, which opens a window, collects a reward or tax, or
 * raises OnSelect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class QuarterView : MonoBehaviour, IHoverable
{
	/// <summary>
	/// Raised by OnClick when no other action applies to the click; listeners receive this view.
	/// </summary>
	public event Action<QuarterView> OnSelect;

    /// <summary>
    /// Margin taken off each side of the label background when the label width is computed.
    /// </summary>
    private const int LABEL_PADDING = 15;

    public BaseQuarterLogic m_quarterData
    {
        get { return _quarterData; }
        private set { _quarterData = value; }
    }
    [NonSerialized]
    private BaseQuarterLogic _quarterData;

    [SerializeField]
    private UILabel m_CityLabel;

    [SerializeField]
    private tk2dSprite m_CityLabelBackground;

    [SerializeField]
    private Transform m_shieldPosition;

    public Transform ShieldPosition
    {
        get { return m_shieldPosition; }
    }

    [SerializeField]
    private TimeLabelDHMS m_TimeLabel;

    [NonSerialized]
    private ProgressBar m_progressBar;

    [NonSerialized]
    private MapShield m_Shield;

    [SerializeField]
    private GameObject m_CityName;

    [SerializeField]
    private UITexturePlus m_QuarterTextureObject;

    private BaseGuide m_GuideObject;

    /// <summary>
    /// Set while a building, upgrade or contract timer feeds OnUpdateTimer. The time label shows
    /// only while this is set and the clock setting is on.
    /// </summary>
    private bool tickble;

    public CityScreen m_cityScreen;

    public virtual void Disable()
    {
        
       


        // Removing a handler that was never added does nothing for C# events. This lets the method
        // drop every subscription that Setup and the contract handlers could have made, without
        // tracking which ones actually did.
        if (m_quarterData != null)
        {
            m_quarterData.OnStateChanged -= OnStateChanged;
            m_quarterData.OnUpdateTime -= OnUpdateTimer;
            if (m_quarterData.ActiveContract != null)
            {
                m_quarterData.ActiveContract.OnExecutionComplete -= OnContractCompleted;
                m_quarterData.ActiveContract.OnComplete -= OnContractCompleted;
                m_quarterData.ActiveContract.OnClose -= OnContractClosed;
                m_quarterData.ActiveContract.OnUpdateTime -= OnUpdateTimer;
            }
        }

        var c = CityScreenManager.Instance;
        if (c)
        {
            c.OnSelectionModeChanged -= OnSelectionModeChanged;
        }

        var inventoryManager = InventoryManager.Instance;
        if (inventoryManager)
        {
            inventoryManager.OnItemAdd -= OnInventorySlotChanged;
            inventoryManager.OnItemRemove -= OnInventorySlotChanged;
            inventoryManager.OnBonusChange -= OnInventorySlotChanged;
        }

        ContractManager contractManager = ContractManager.Instance;
        if (contractManager != null)
        {
            contractManager.OnContractExecuted -= OnContractExecuted;
            if (m_quarterData != null)
            {
                Contract contract = contractManager.GetContract(m_quarterData.m_id);
                if (contract != null)
                {
                    contract.OnExecutionComplete -= OnContractCompleted;
                    contract.OnComplete -= OnContractCompleted;
                    contract.OnClose -= OnContractClosed;

                    contract.OnUpdateTime -= OnUpdateTimer;
                }
                // Linked route contracts are detached as well, in case handlers were attached to
                // them.
                foreach (var route in m_quarterData.LinkedRoutes)
                {
                    contract = contractManager.GetContract(route.Id);
                    if (contract != null)
                    {
                        contract.OnExecutionComplete -= OnContractCompleted;
                        contract.OnComplete -= OnContractCompleted;
                        contract.OnClose -= OnContractClosed;

                        contract.OnUpdateTime -= OnUpdateTimer;
                    }
                }

                if (m_quarterData is AirQuarterLogic)
                {
                    // Air quarters can be attached to any air contract through Setup and
                    // OnContractExecuted, so every air contract is detached here.
                    foreach (Contract airContract in contractManager.AirContracts)
                    {
                        airContract.OnExecutionComplete -= OnContractCompleted;
                        airContract.OnComplete -= OnContractCompleted;
                        airContract.OnClose -= OnContractClosed;

                        airContract.OnUpdateTime -= OnUpdateTimer;
                    }
                }
            }
        }

        var gameSettingsManager = GameSettingsManager.Instance;
        if (gameSettingsManager != null)
        {
            gameSettingsManager.QuarterSettingChange -= HandleQuarterSettingChange;
            gameSettingsManager.ClockSettingChange -= HandleClockSettingChange;
        }

        if (m_QuarterTextureObject != null)
        {
            m_QuarterTextureObject.TextureName     = null;
        }
        // Cleared last so the steps above can still read it. After this, RefreshShield and
        // OnContractExecuted return early for this view.
        m_quarterData = null;
    }

    protected virtual void OnDestroy()
    {
        if (m_Shield)
        {
            m_Shield.OnShieldClick -= OnShieldClick;
            Drameren.Tools.Destroy(m_Shield.gameObject);
        }
    }

    private void Awake()
    {
		m_GuideObject = GetComponent<BaseGuide>();
        CreateShield();

        if (m_CityName != null)
        {
            var namePos = m_CityName.transform.localPosition;
            // Puts the name at local z -1500, while UpdatePosition keeps the quarter's own z
            // between -15.36 and 0 for y from 0 to 1536.
            namePos.z = -1500;
            m_CityName.transform.localPosition = namePos;
        }
    }

    private void HandleClockSettingChange(bool obj)
    {
        // Turning the clock on shows the label only if a timer is attached; with tickble false it
        // stays hidden.
        SetTimerVisibility(tickble && GameSettingsManager.Instance.ShowClock);
    }

    private void HandleQuarterSettingChange(bool obj)
    {
        if (m_CityName != null)
        {
            // The event's flag is the new visibility of quarter names.
            m_CityName.SetActive(obj);
        }
    }

    public virtual void Setup(BaseQuarterLogic quarterData)
    {
        if (quarterData == null)
        {
            Debug.LogError("Cannot Setup QuarterView, quarterData is null");
        }
        m_quarterData = quarterData;

        // Subscriptions are made only in play mode; outside it Setup just sets the sprite and
        // position further down.
        if (Application.isPlaying)
        {
            var settingsManager = GameSettingsManager.Instance;
            settingsManager.QuarterSettingChange += HandleQuarterSettingChange;
            settingsManager.ClockSettingChange += HandleClockSettingChange;

            if (m_CityName != null)
            {
                m_CityName.SetActive(settingsManager.ShowQuarter);
            }

            // Подписываемся на события квартала
            if (m_quarterData != null)
            {
                m_quarterData.OnStateChanged += OnStateChanged;
            }

            var c = CityScreenManager.Instance;
            c.OnSelectionModeChanged += OnSelectionModeChanged;

            //показываем таймер если идет постройка или контракт или прокачка
            tickble = false;

            // Runs before the contract checks, so a contract in transit can still turn tickble
            // back on after a non-building state has cleared it.
            QuartetStateCheck();

            // Подпишем, чтобы реагировать на взятие ресов с дропа с нужных нам слотов.
            var inventory = InventoryManager.Instance;
            // The shield's Full state depends on inventory room, so inventory changes re-run
            // RefreshShield.
            inventory.OnItemAdd += OnInventorySlotChanged;
            inventory.OnItemRemove += OnInventorySlotChanged;
            inventory.OnBonusChange += OnInventorySlotChanged;

            var contractManager = ContractManager.Instance;
            contractManager.OnContractExecuted += OnContractExecuted;
            // Train and water quarters skip this lookup. Residential quarters use their active
            // contract, and the rest use the contract whose id equals the quarter's id.
            if (!((m_quarterData is TrainQuarterLogic) || (m_quarterData is WaterQuarterLogic)))
            {
                Contract contract;
                if (m_quarterData is ResidentialQuarterLogic)
                {
                    contract = (m_quarterData as ResidentialQuarterLogic).ActiveContract;
                }
                else
                {
                    contract = contractManager.GetContract(m_quarterData.m_id);
                }
                if (contract != null)
                {
                    contract.OnExecutionComplete += OnContractCompleted;
                    contract.OnComplete += OnContractCompleted;
                    contract.OnClose += OnContractClosed;

                    // Removing before adding keeps a single timer subscription if Setup runs again
                    // for the same contract.
                    contract.OnUpdateTime -= OnUpdateTimer;
                    // Completion events are always watched. The countdown is attached only while
                    // the contract is Intransit and the quarter allows a contract timer.
                    if (contract.State == ContractState.Intransit && m_quarterData.ContractTimerDisplayEnabled)
                    {
                        contract.OnUpdateTime += OnUpdateTimer;
                        tickble = true;
                        SetTimerVisibility(tickble && GameSettingsManager.Instance.ShowClock);
                    }
                }               
            }
            if (m_quarterData is AirQuarterLogic )
            {
                foreach (Contract airContract in ContractManager.Instance.AirContracts)
                {
                    // Closed and Idle air contracts are skipped; each remaining one can report its
                    // completion to this view.
                    if (airContract != null && airContract.State != ContractState.Closed && airContract.State != ContractState.Idle )
                    {
                        airContract.OnExecutionComplete += OnContractCompleted;
                        airContract.OnComplete += OnContractCompleted;
                        airContract.OnClose += OnContractClosed;
                    }
                }

                if (m_quarterData.ActiveContract != null )
                {
                    // Same remove-then-add pattern as above, applied to the air quarter's own
                    // active contract.
                    m_quarterData.ActiveContract.OnUpdateTime -= OnUpdateTimer;
                    if (m_quarterData.ActiveContract.State == ContractState.Intransit && m_quarterData.ContractTimerDisplayEnabled)
                    {
                        tickble = true;
                        m_quarterData.ActiveContract.OnUpdateTime += OnUpdateTimer;
                        SetTimerVisibility(tickble && GameSettingsManager.Instance.ShowClock);
                    }
                }
            }
        }
        // These run even outside play mode, so the view gets its texture and position without any
        // subscriptions.
        ChangeSprite();
        UpdatePosition();
        if (Application.isPlaying)
        {
            RefreshShield();
        }
    }

     

    /// <summary>
    /// The slot and count are ignored; any inventory change can flip the shield between Full and
    /// NeedClick.
    /// </summary>
    private void OnInventorySlotChanged(InventorySlot slot, int arg)
    {
        RefreshShield();
    }

    private void OnSelectionModeChanged(bool obj)
    {
        RefreshShield();
    }

    #region Event-handlers

    public BaseGuide ShowGuide(float time)
    {
        if (m_GuideObject != null)
        {
            m_GuideObject.ShowGuide(time);
        }

        return m_GuideObject;
    }

    private void OnStateChanged(BaseQuarterLogic quarterLogic, QuarterState prevState, QuarterState newState)
    {
        // Texture first, then shield, then timer, so all three reflect the new state; the previous
        // state is not used.
        ChangeSprite();
        RefreshShield();
        QuartetStateCheck();
    }

    private void OnUpdateTimer(float time)
    {
        if (m_TimeLabel != null)
        {
            m_TimeLabel.SetTime(time);
        }
    }

    private void OnContractExecuted(ContractManager manager, Contract contract)
    {
        if (m_quarterData == null) // possible if view item quantity is greater than model item quantity
        {
            return; // not going to be displayed
        }
        // Residential quarters match a contract whose first or second city quarter id equals the
        // quarter's profile id. Other quarters match the contract id against the quarter id.
        if (!((m_quarterData is TrainQuarterLogic)|| (m_quarterData is WaterQuarterLogic)))
        {if (m_quarterData is ResidentialQuarterLogic)
            {
                // is a new contract just executed in city of this quarter?
                if (contract.ContractData.m_CityQuarterId == m_quarterData.Profile.m_Id ||
                    contract.ContractData.m_SecondCityQuarterId == m_quarterData.Profile.m_Id)
                {
                    contract.OnExecutionComplete += OnContractCompleted;
                    contract.OnComplete += OnContractCompleted;
                    contract.OnClose += OnContractClosed;

                    contract.OnUpdateTime -= OnUpdateTimer;
                    // A just-executed contract gets the countdown without an Intransit check,
                    // subject only to ContractTimerDisplayEnabled.
                    if (m_quarterData.ContractTimerDisplayEnabled)
                    {
                        contract.OnUpdateTime += OnUpdateTimer;
                        tickble = true;
                        SetTimerVisibility(tickble && GameSettingsManager.Instance.ShowClock);
                    }

                    RefreshShield();
                }
            }
            else if (contract.Id == m_quarterData.m_id)
            {
                contract.OnExecutionComplete += OnContractCompleted;
                contract.OnComplete += OnContractCompleted;
                contract.OnClose += OnContractClosed;

                contract.OnUpdateTime -= OnUpdateTimer;
                if (m_quarterData.ContractTimerDisplayEnabled)
                {
                    contract.OnUpdateTime += OnUpdateTimer;
                    tickble = true;
                    SetTimerVisibility(tickble && GameSettingsManager.Instance.ShowClock);
                }

                RefreshShield();
            }
        }

        // An air quarter reacts to every executed air contract, independently of the branch above.
        if (m_quarterData is AirQuarterLogic && contract is AirContract)
        {// is a new contract just executed in city of this quarter?
            contract.OnExecutionComplete += OnContractCompleted;
            contract.OnComplete += OnContractCompleted;
            contract.OnClose += OnContractClosed;
                
            // Only an air contract that arrives while no timer runs drives the countdown; later
            // ones get completion handlers only.
            if ( !tickble )
            {
                contract.OnUpdateTime -= OnUpdateTimer;
                if (m_quarterData.ContractTimerDisplayEnabled)
                {
                    contract.OnUpdateTime += OnUpdateTimer;
                    tickble = true;
                    SetTimerVisibility(tickble && GameSettingsManager.Instance.ShowClock);
                }
            }

            RefreshShield();
        }
    }

    private void OnContractExecutionCompleted(Contract contract)
    {
        contract.OnExecutionComplete -= OnContractExecutionCompleted;
        RefreshShield();
    }

    private void OnContractClosed(Contract contract)
    {
        // The handler removes itself, so the same contract's OnClose reaches this view only once.
        contract.OnClose -= OnContractClosed;
        RefreshShield();
    }

    private void OnContractCompleted(Contract contract)
    {
        contract.OnComplete -= OnContractCompleted;

        // Whichever contract finishes, the countdown stops and the label hides; the shield then
        // shows the next state.
        tickble = false;
        contract.OnUpdateTime -= OnUpdateTimer;
        SetTimerVisibility(false);

        RefreshShield();
    }


    #endregion

    #region Change Sprite methods

    protected virtual void ChangeSprite()
    {
        int id = ImageManager.Instance.ResolveId(m_quarterData.m_item.m_itemId);
        // Used when the quarter is neither building nor upgrading; for example, id 42 gives
        // 000042_512.
        string name = string.Format("{0:D6}_512", id);
        if (m_quarterData.State == QuarterState.Building)
        {

            // While building, ControlCenter, air and Science share the air construction texture,
            // trains use the terminal, water uses its own texture, and the rest use ground level
            // 2.
            switch (m_quarterData.m_item.m_type)
            {
                case QuarterItem.QuarterType.TransportTrain:
                    name = "building_zone_terminal";
                    break;

                case QuarterItem.QuarterType.ControlCenter:
                case QuarterItem.QuarterType.TransportAir:
                case QuarterItem.QuarterType.Science:
                    name = "building_zone_avialv2";
                    break;

                case QuarterItem.QuarterType.TransportWater:
                    name = "building_zone_waterlv2";
                    break;

                default:
                    name = "building_zone_groundlv2";
                    break;
            }
        }
        else if (m_quarterData.State == QuarterState.Upgrading)
        {
            // Differs from the building case only in the default, which uses the level-3 ground
            // texture.
            switch (m_quarterData.m_item.m_type)
            {
                case QuarterItem.QuarterType.TransportTrain:
                    name = "building_zone_terminal";
                    break;

                case QuarterItem.QuarterType.ControlCenter:
                case QuarterItem.QuarterType.TransportAir:
                case QuarterItem.QuarterType.Science:
                    name = "building_zone_avialv2";
                    break;

                case QuarterItem.QuarterType.TransportWater:
                    name = "building_zone_waterlv2";
                    break;

                default:
                    name = "building_zone_groundlv3";
                    break;
            }
        }


        if ( m_QuarterTextureObject != null)
        {
            m_QuarterTextureObject.TextureName = "Textures/Quarters/" + tk2dSystem.CurrentPlatform + "/" + name;
        }

        SetQuarterTexture( name ) ;
        UpdateCityLabel();
    }

    protected void SetQuarterTexture(string spriteName)
    {
        if (m_QuarterTextureObject != null)
        {
            m_QuarterTextureObject.TextureName = "Textures/Quarters/" + tk2dSystem.CurrentPlatform + "/" + spriteName;
        }
    }

    protected void UpdateCityLabel()
    {
        if (m_CityLabel != null)
        {
            m_CityLabel.text = LocMan.GetStr(m_quarterData.m_item.m_itemNameKey);
            if ( m_CityLabelBackground != null )
            {
                // The label fits inside the untrimmed background minus LABEL_PADDING per side: a
                // 200-wide background gives 200 - 30 = 170.
                m_CityLabel.lineWidth = (int)m_CityLabelBackground.CurrentSprite.GetUntrimmedBounds().size.x - LABEL_PADDING * 2;
            }
        }
    }
    #endregion

    private void CreateShield()
    {
        var prefab = DynamicContentProvider.Load(@"Prefabs/MapShield") as GameObject;
        if (prefab != null)
        {
            var instance = Instantiate(prefab) as GameObject;

            m_Shield = instance.GetComponent<MapShield>();
            if (m_Shield != null)
            {
                // Set before reparenting, so the parent setter keeps the shield at world scale one
                // regardless of the anchor's scale.
                m_Shield.transform.localScale = Vector3.one;
                m_Shield.transform.parent = m_shieldPosition;

                m_Shield.OnShieldClick += OnShieldClick;
            }
        }
    }


    public void OnHover(bool hover)
    {
        var normalColor = GameManager.Instance.m_MapCamera.m_HoverColor;
        // Only the RGB follows hover; the texture's current alpha is preserved.
        var alphaColor = m_QuarterTextureObject.m_TextureColor.a;
        var color = hover ? normalColor : Color.white;
        color.a = alphaColor;
        m_QuarterTextureObject.m_TextureColor = color;
    }

    private void OnShieldClick(MapShield obj)
    {
        OnClick();
    }

    private void QuartetStateCheck()
    {
        switch (m_quarterData.State)
        {
            case QuarterState.Building:
            case QuarterState.Upgrading:
                // Remove then add keeps exactly one subscription to the quarter's own timer, even
                // though this runs on every state change.
                m_quarterData.OnUpdateTime -= OnUpdateTimer;
                m_quarterData.OnUpdateTime += OnUpdateTimer;
                tickble = true;
                SetTimerVisibility(tickble && GameSettingsManager.Instance.ShowClock);
                break;

            default:
                // In any other state the quarter timer is detached and the label hidden. Contract
                // timers are attached separately by Setup and OnContractExecuted.
                tickble = false;
                m_quarterData.OnUpdateTime -= OnUpdateTimer;
                SetTimerVisibility(false);
                break;
        }
    }

    private void RefreshShield()
    {
        if (m_Shield == null || m_quarterData == null)
        {
            return;
        }

        // Default icon from the quarter; the reward branch below may replace it with the first
        // reward item's id.
        m_Shield.ResourceTextureId = m_quarterData.ResourceTextureId;

        if (CityScreenManager.Instance.SelectionModeActive)
        {
            // In selection mode only destroyable quarters show the destroy shield; all others are
            // hidden.
            if (m_quarterData.Destroyable)
            {
                m_Shield.State = ShieldState.Destroy;
            }
            else
            {
                m_Shield.State = ShieldState.Hiden;
            }
        }
        else
        {
            var activeContract = m_quarterData.ActiveContract;

            // First And Foremost - take money from completed contracts to 
            //  prevent stalled sales and increase stack space
            if (activeContract != null &&
				     (activeContract.State == ContractState.WaitingForClose ||
					  activeContract.State == ContractState.WaitingForComplete)
				)
            {

                var reward				= activeContract.GetFixedReward();
                var willHaveOverflow	= false;
                // One overloading item is enough for Full. If rewards A and B are pending and only
                // B would overload, the shield is Full and still shows A's icon.
                foreach (var x in reward.m_Items)
                {
                    if (InventoryManager.PossibleInventoryOverload(x.m_ItemId))
                    {
                        willHaveOverflow = true;
                        break;
                    }
                }

                if (reward.m_Items.Count() > 0)
                {
                    m_Shield.ResourceTextureId = reward.m_Items.First().m_ItemId;
                }

                if (willHaveOverflow == true)
                {
                    m_Shield.State = ShieldState.Full;
                }
                else
                {
                    m_Shield.State = ShieldState.NeedClick;
                }

                // Returning here keeps the quarter state below from overriding the pending-reward
                // shield.
                return;
            }

            // States other than Building, Upgrading, Working and NeedClick leave the shield state
            // as it was.
            if (m_quarterData.State == QuarterState.Building || m_quarterData.State == QuarterState.Upgrading)
            {
                m_Shield.State = ShieldState.Building;
            }
            else if ( m_quarterData.State == QuarterState.Working )
            {
                // A working quarter without a resource hides its shield. With a resource it shows
                // Working while a contract is active and Idle otherwise.
                if ( m_quarterData.ResourceId == 0 )
                {
                    m_Shield.State = ShieldState.Hiden; 
                }
                else if ( activeContract != null )
                {
                    m_Shield.State = ShieldState.Working;
                }
                else 
                {
                    m_Shield.State = ShieldState.Idle;
                }
            }
            else if (m_quarterData.State == QuarterState.NeedClick)
            {
                m_Shield.ResourceTextureId = 900009;

                m_Shield.State = ShieldState.NeedClick;
            }
        }
    }

    private bool IsAnyCompletedContractExists()
    {
        // Returns true at the first linked route contract waiting to be closed, and false when the
        // quarter is unset or has no such contract.
        if (m_quarterData != null)
        {
            ContractManager contractManager = ContractManager.Instance;

            foreach (RouteLogic route in m_quarterData.LinkedRoutes)
            {
                Contract contract = contractManager.GetContract(route.Id);
                if (contract != null)
                {
                    if (contract.State == ContractState.WaitingForClose)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private List<Contract> GetCompletedContracts()
    {
        List<Contract> completedContracts = new List<Contract>();
        if (m_quarterData != null)
        {
            ContractManager contractManager = ContractManager.Instance;

            foreach (RouteLogic route in m_quarterData.LinkedRoutes)
            {
                Contract contract = contractManager.GetContract(route.Id);
                if (contract != null)
                {
                    if (contract.State == ContractState.WaitingForClose)
                    {
                        completedContracts.Add(contract);
                    }
                }
            }

            // Ascending by contract id: ids 7, 3, 5 come out as 3, 5, 7.
            completedContracts.Sort((x, y) => x.Id - y.Id);
        }

        return completedContracts;
    }

    public Transform GetGuidePosition()
    {
        // Guides point at the same anchor the shield hangs from.
        return m_shieldPosition;
    }

    public void UpdatePosition()
    {
        transform.localPosition = new Vector3(m_quarterData.m_position.x, m_quarterData.m_position.y);

        var pos = transform.localPosition;
        pos.z = -(1536f - pos.y) * 0.01f;
        transform.localPosition = pos;
    }

    private void OnClick()
    {
        // The branch order sets the priority: selection mode, then construction, then NeedClick,
        // then the active contract, and only then OnSelect.
        if (CityScreenManager.Instance.SelectionModeActive)
        {
             
            // In selection mode, clicks on a non-destroyable quarter do nothing.
            if (m_quarterData.Destroyable)
            {
                // Если мы в режиме снятия, просто открываем окно
                WindowsManager.Instance.OpenWindow("UIQuarterDestroyWindow", m_quarterData, true, false);
            }
        }
        else if (m_quarterData.State == QuarterState.Building || m_quarterData.State == QuarterState.Upgrading)
        {
            // Если квартал строится или обновляется - открываем окошко ускорения
            WindowsManager.Instance.OpenWindow("UIRapidWindow", m_quarterData, true, false);
        }
        else if (m_quarterData.State == QuarterState.NeedClick)
        {
            QuarterItem.QuarterType qt = m_quarterData.m_item.m_type;
            // In NeedClick only administration quarters react; a click on any other type does
            // nothing.
            switch (qt)
            {
                case QuarterItem.QuarterType.Administartion:
                    {
                        var administrationQuarterData = m_quarterData as AdministrationQuarterLogic;
                        // Tax is collected only when there is silver and CanTaxPull allows it. The
                        // drop is built before TaxPull is called and is emitted at the view's
                        // world position.
                        if (administrationQuarterData.GetTaxSilverAmount() > 0)
                        {
                            if (administrationQuarterData.CanTaxPull())
                            {
                                var drop = administrationQuarterData.BuildTaxDrop();
                                DropManager.Instance.EmitDrop(this.transform.position, drop);
                                administrationQuarterData.TaxPull();
                                RefreshShield();
                            }
                        }
                    }
                    break;
            }
        }
        else if (m_quarterData.ActiveContract != null)
        {
            // Если у нас есть действий контракт
            if (m_quarterData.ActiveContract.State == ContractState.Intransit && m_quarterData.InstantFinishContractEnabled)
            {
                // то, если он все еще выполняется, то предлагаем его ускорить
                WindowsManager.Instance.OpenWindow("UIRapidContractWindow", m_quarterData.ActiveContract, true, false);
            }
            else if (m_quarterData.ActiveContract.State == ContractState.WaitingForClose ||
                     m_quarterData.ActiveContract.State == ContractState.WaitingForComplete)
            {
                // The contract is completed before its reward is collected, using drop emission
                // and the SellExcess mode. The shield refreshes only when collection reports
                // success.
                m_quarterData.ActiveContract.Complete();

                var success = ContractRewardUtility.CollectContractReward(m_quarterData.ActiveContract,
                    this.transform.position, ContractRewardCollectionDropMode.EmitDrop,
                    ContractRewardCollectionExcessMode.SellExcess);

                if (success)
                {
                    RefreshShield();
                }
            }
            else
            {
                // A contract in transit without instant finish, or in any state not handled above,
                // ends up here and selects the quarter.
                if (OnSelect != null)
                    OnSelect(this);
            }
        }
        else
        {
            // И уже затем открываем окно города, для выбора новых заказов
            if (OnSelect != null)
                OnSelect(this);
        }
    }

    private void SetTimerVisibility(bool value)
    {
        // Views without a time label ignore visibility changes.
        if (m_TimeLabel != null)
            m_TimeLabel.gameObject.SetActive(value);
    }
}
