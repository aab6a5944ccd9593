/*
 * Drives one row of a contract list, which shows either an administration quarter's tax collection
 * or a contract described by ContractData. Each Init overload picks the mode by filling
 * m_Administration or m_ContractData and clearing the other, and sets the picture and transport
 * icon. Start hooks the button to OnButtonClick. Refresh runs at the end of Init, after every
 * click and about once a second from Update, and redraws the timer, button colour and label from
 * the current state. A click collects tax, completes or reports a running contract, opens the
 * speed-up window, or starts a new contract through RestartContract. Owners learn of completions
 * and tax collection through the two events, which carry the button's world position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class UIContractItem : MonoBehaviour
{
    /// <summary>
    /// Seconds between timed redraws in Update, so Refresh runs roughly once per second however
    /// high the frame rate is.
    /// </summary>
    private const float UPDATE_DELAY = 1.0f;

    /// <summary>
    /// Raised on a click while the contract waits for completion (transport types 4 and 0 only) or
    /// waits for close. It carries the button's world position so the listener can place an effect
    /// there.
    /// </summary>
    public event Action<Contract, Vector3> OnCompleteContract;
    /// <summary>
    /// Raised only after TaxPull has run on a click, with the button's world position.
    /// </summary>
    public event Action<AdministrationQuarterLogic, Vector3> OnAdministrationCollectTax;

    public int m_ContractItemNumber;
    public ResourceToBuildingTextureMapper m_ResourceToImageMapper;
    public IdToBuildingTextureMapper m_IdToBuildingTextureMapper;

    [SerializeField] private UILabel m_Timer;
    [SerializeField] private UIBaseButton m_ContractButton;
    [SerializeField] private UIResourceItem m_ResourceItem;
    [SerializeField] private UIDragPanelContents m_DragPanelContent;
    [SerializeField] private UISlicedSprite m_ButtonBackground;
    [SerializeField] private UILabel m_ButtonLabel;
    [SerializeField] private UIBaseImage m_TransportIcon;
    [SerializeField] private UITexturePlus m_MineImage;
    /// <summary>
    /// Counts down by frame time. It starts at zero, so the first Update redraws at once.
    /// </summary>
    private float m_UpdateCounter;

    /// <summary>
    /// The running contract that ContractManager returns for the data's id. While it is null the
    /// row offers a restart.
    /// </summary>
    private Contract m_Contract;
    private Contract m_ContractForRestart;
    private ContractData m_ContractData;
    private AdministrationQuarterLogic m_Administration;
    /// <summary>
    /// Engine and wagons resolved from the data's ids. Init builds this only when m_EngineId is
    /// positive; otherwise it stays null and CheckTransport passes.
    /// </summary>
    private TransportProfile m_TransportProfile;

    private void Start()
    {
        // Subscribed once for the component's lifetime, so the handler acts on whichever mode the
        // latest Init set.
        m_ContractButton.OnButtonClick += OnButtonClick;
    }

    /// <summary>
    /// Administration mode. It clears the contract fields, because every later branch tests
    /// m_Administration first. It also hides the transport icon and builds the quarter texture path
    /// from the resolved image id.
    /// </summary>
    public void Init(AdministrationQuarterLogic administrationQuarterLogic)
    {
        if (administrationQuarterLogic == null)
        {
            Debug.LogError("Contract data not specified");
            return;
        }

        m_Contract = null;
        m_ContractData = null;
        m_Administration = administrationQuarterLogic;
        RefreshReward();
        m_TransportIcon.gameObject.SetActive(false);

        int id = ImageManager.Instance.ResolveId(m_Administration.m_item.m_itemId);
        // The id is zero-padded to six digits, e.g. id 42 gives "000042_512".
        string imgName = string.Format("{0:D6}_512", id);
        // The path also contains the current tk2d platform folder name.
        m_MineImage.TextureName = "Textures/Quarters/" + tk2dSystem.CurrentPlatform + "/" + imgName;
        Refresh();

    }

    /// <summary>
    /// Contract mode. It clears administration and transport state and looks up a running contract
    /// for the data's id. It then picks one picture source by priority: engine, then city quarter,
    /// then map building, then map quarter. The first positive id wins.
    /// </summary>
    public void Init(ContractData contractData)
    {
        if (contractData == null)
        {
            Debug.LogError("Contract data not specified");
            return;
        }

        m_Administration = null;
        m_TransportProfile = null;
        m_ContractData = contractData;
        m_Contract = ContractManager.Instance.GetContract(contractData.m_Id);
        // Cleared first, so the picture stays empty when no branch below finds a texture.
        m_MineImage.TextureName = string.Empty;

        m_TransportIcon.gameObject.SetActive(false);
        // Runs after m_Contract is set, so the reward shown comes from the live contract when one
        // exists.
        RefreshReward();
        if (m_ContractData != null)
        {
            if (m_ContractData.m_EngineId > 0)
            {
                m_TransportProfile = new TransportProfile();
                TransportEngine engine = TransportManager.Instance.GetEngine(m_ContractData.m_EngineId);
                if (engine != null)
                {
                    m_TransportProfile.m_engine = engine;
                    m_TransportIcon.TextureId = engine.ItemData.m_itemId;
                    m_TransportIcon.gameObject.SetActive(true);
                }
                else if (m_ContractData.m_ImageId > 0)
                {
                    // The engine was not found, so the icon falls back to the data's image id.
                    // m_engine stays null, which makes CheckTransport fail.
                    m_TransportIcon.TextureId = m_ContractData.m_ImageId;
                    m_TransportIcon.gameObject.SetActive(true);
                }

                var wagons = new List<TransportWagon>();
                // Wagon ids that resolve to nothing are dropped, so m_wagons holds only the wagons
                // that were found.
                foreach (int wagonId in m_ContractData.m_WagonsIds)
                {
                    TransportWagon wagon = TransportManager.Instance.GetWagon(wagonId);
                    if (wagon != null)
                    {
                        wagons.Add(wagon);
                    }
                }

                m_TransportProfile.m_wagons = wagons.ToArray();
            }
            else if (m_ContractData.m_CityQuarterId > 0)
            {
                BaseQuarterLogic quarter = CityScreenManager.Instance.FindQuarter(m_ContractData.m_CityQuarterId);
                if (quarter != null)
                {
                    string textureName = m_IdToBuildingTextureMapper.GetTextureNameByItemId(quarter.m_item.m_itemId);
                    if (string.IsNullOrEmpty(textureName))
                    {
                        // When no texture is mapped to the quarter's item id, this falls back to a
                        // texture chosen by the quarter's resource and the current location's
                        // texture type.
                        textureName =
                            m_ResourceToImageMapper.GetTextureNameByResourceItemId(quarter.ResourceId,
                                ResourceToBuidlingTexture.GetTextureTypeByLocationId(GameManager.LocationItemId));
                    }
                    m_MineImage.TextureName = textureName;
                }
            }
            else if (m_ContractData.m_MapBuildingId > 0)
            {
                var mapBuilding = MapBuildingsManager.Instance.GetBuilding(m_ContractData.m_MapBuildingId);
                if (mapBuilding != null)
                {
                    // The picture comes from the lowest-level upgrade item, e.g. levels 3, 1 and 2
                    // pick level 1.
                    var itemData = mapBuilding.UpgradesItemData.OrderBy(x=>x.m_itemLevel).FirstOrDefault();
                    var textureName = m_IdToBuildingTextureMapper.GetTextureNameByItemId(itemData.m_itemId);
                    m_MineImage.TextureName = textureName;
                }
            }
            else if (m_ContractData.m_MapQuarterId > 0)
            {
                var mapQuarter = MapQuartersManager.Instance.GetMapQuarter(m_ContractData.m_MapQuarterId);
                if (mapQuarter != null)
                {
                    var textureName = m_IdToBuildingTextureMapper.GetTextureNameByItemId(mapQuarter.ItemData.m_itemId);
                    m_MineImage.TextureName = textureName;
                }
            }
        }

        Refresh();
    }

    #region onButtonClickMetods
    /// <summary>
    /// Administration mode takes precedence over contract mode. In contract mode a closed or
    /// missing contract is restarted. Otherwise transport type 4 completes a waiting contract, type
    /// 0 also opens the speed-up window while Created, and other types never call Complete here.
    /// The final Refresh redraws the button for the new state.
    /// </summary>
    private void OnButtonClick(UIBaseControl obj)
    {
        if (m_Administration != null)
        {
            if (m_Administration.CanTaxPull())
            {
                m_Administration.TaxPull();
                if (OnAdministrationCollectTax != null)
                {
                    OnAdministrationCollectTax(m_Administration, m_ContractButton.transform.position);
                }
            }
        }
        else if (m_ContractData != null)
        {
            if (m_Contract != null)
            {
                if (m_Contract.State == ContractState.Closed)
                {
                    RestartContract();
                }
                else if (m_Contract.ItemData.m_transportType == 4)
                {
                    if (m_Contract.State == ContractState.WaitingForComplete)
                    {
                        // Complete runs before the event fires, so listeners receive the contract
                        // after Complete.
                        m_Contract.Complete();
                        if (OnCompleteContract != null)
                        {
                            OnCompleteContract(m_Contract, m_ContractButton.transform.position);
                        }
                    }
                    else if (m_Contract.State == ContractState.WaitingForClose)
                    {
                        if (OnCompleteContract != null)
                        {
                            OnCompleteContract(m_Contract, m_ContractButton.transform.position);
                        }
                    }
                }
                else if (m_Contract.ItemData.m_transportType == 0)
                {
                    if (m_Contract.State == ContractState.Created)
                    {
                        WindowsManager.Instance.OpenWindow("UIRapidContractWindow", m_Contract, false, false);
                    }
                    else if (m_Contract.State == ContractState.WaitingForComplete)
                    {
                        m_Contract.Complete();
                        if (OnCompleteContract != null)
                        {
                            OnCompleteContract(m_Contract, m_ContractButton.transform.position);
                        }
                    }
                    else if (m_Contract.State == ContractState.WaitingForClose)
                    {
                        if (OnCompleteContract != null)
                        {
                            OnCompleteContract(m_Contract, m_ContractButton.transform.position);
                        }
                    }
                }
                else
                {
                    if (m_Contract.State == ContractState.Created)
                    {
                        WindowsManager.Instance.OpenWindow("UIRapidContractWindow", m_Contract, false, false);
                    }
                    else if (m_Contract.State == ContractState.WaitingForClose)
                    {
                        if (OnCompleteContract != null)
                        {
                            OnCompleteContract(m_Contract, m_ContractButton.transform.position);
                        }
                    }
                }
            }
            else
            {
                // No running contract exists for this data, so a new one is started.
                RestartContract();
            }
        }

        Refresh();
    }

    #endregion

    /// <summary>
    /// Starts a new contract from the row's data. Map-building contracts are handed to the
    /// building's StartContract and go no further. Otherwise it stops with a message when the
    /// transport or mine check fails. It then splits and withdraws the start price, reports
    /// statistics, sends transport along the route and consumes mine resource. Finally it registers
    /// and executes the contract and plays a sound chosen by transport type.
    /// </summary>
    private void RestartContract()
    {
        var contract = new Contract(m_ContractData);
        if (m_ContractData != null && m_ContractData.m_MapBuildingId > 0)
        {
            var mapBuilding = MapBuildingsManager.Instance.GetBuilding(m_ContractData.m_MapBuildingId);
            if (mapBuilding != null)
            {
                mapBuilding.StartContract();
            }
            return;
        }

        if (!CheckTransport())
        {
            UiUtility.ShowMessage(LocMan.GetStr("contracts_window_transport_error"));
            return;
        }

        if (!CheckMine())
        {
            UiUtility.ShowMessage(LocMan.GetStr("contracts_window_mine_error"));
            return;
        }

        Pay executePay, withdrawPay;
        MineLogic mine = m_ContractData.m_MineId > 0 ? MineManager.Instance.GetMine(m_ContractData.m_MineId) : null;
        if (mine != null)
        {
            // With a mine, the start price is split into executePay, taken from mine.Storage, and
            // withdrawPay, taken from the player. Without a mine the whole price becomes
            // withdrawPay.
            ContractExecuteUtility.SeparateExecutePay(contract.GetStartPrice(), mine.Storage, out executePay, out withdrawPay);
        }
        else
        {
            executePay = Pay.Empty;
            withdrawPay = contract.GetStartPrice();
        }

        //Только что потрачено сумма пурчисед мани для контракта
        int gameMoneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;

        // RestartContract is passed as the callback. When CheckWithdraw returns false the method
        // stops before any storage or player withdrawal.
        if (!Drameren.Tools.CheckWithdraw(withdrawPay, "shop_purpose_create_contract", contract.ItemData.m_itemNameKey,
            RestartContract)) return;

        // если включен сорт-но-сторе , ресуры храниться в выбраном месте
        if (mine != null)
        {
            // Taken only after CheckWithdraw has passed, so a refused payment leaves the storage
            // untouched.
            mine.Storage.Withdraw(executePay);
        }

        Drameren.Tools.Withdraw(withdrawPay, GameTransactionContextType.contract, contract.ItemData.m_itemId);

        // The reported amount is the absolute change in purchased money across the player
        // withdrawal, e.g. 120 before and 100 after reports 20.
        StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, withdrawPay,
    Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - gameMoneyBefore));

        if (m_ContractData.m_RouteId > 0)
        {
            RouteLogic route = RouteManager.Instance.GetRoute(m_ContractData.m_RouteId);
            if (route != null && m_TransportProfile != null)
            {
                // Transport is created only when the route exists and Init built a transport
                // profile.
                TransportManager.Instance.CreateTransport(route.Id, m_TransportProfile.m_engine, m_TransportProfile.m_wagons, route, contract, false);
            }
        }

        if (mine != null)
        {
            var fixedReward = contract.GetFixedReward();
            // The mine gives up the first reward item's amount if there is one, else the fixed
            // game money, e.g. items [30 of a resource] with 500 game money consumes 30.
            int resultMinedResource = fixedReward.m_GameMoney;
            if (fixedReward.m_Items != null)
            {
                var ip = fixedReward.m_Items.FirstOrDefault();
                if (ip != null)
                {
                    resultMinedResource = ip.m_Amount;
                }
            }
            mine.ConsumeResource(resultMinedResource);
        }

        ContractManager.Instance.RegisterContract(contract);
        contract.Execute();

        // Transport types 1 and 2 each have their own sound; every other type shares a third.
        if (contract.ItemData.m_transportType == 1)
        {
            SoundManager.Instance.PlaySound("sfx_008");
        }
        else if (contract.ItemData.m_transportType == 2)
        {
            SoundManager.Instance.PlaySound("sfx_007");
        }
        else
        {
            SoundManager.Instance.PlaySound("sfx_013");
        }

    }

    /// <summary>
    /// Fails only when a mine id is set, the mine exists, its capacity is positive and its
    /// remaining resource is zero. A missing mine or one with zero capacity passes.
    /// </summary>
    private bool CheckMine()
    {
        if (m_ContractData.m_MineId > 0)
        {
            MineLogic mine = MineManager.Instance.GetMine(m_ContractData.m_MineId);
            if (mine != null && mine.RemainingResource == 0 && mine.ResourceCapacity > 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// With no profile (no engine id in the data) this passes. With a profile it fails when the
    /// engine is null, occupied, broken or not exploitable, or when any wagon is null, occupied or
    /// broken. Wagon exploitability is not checked.
    /// </summary>
    private bool CheckTransport()
    {
        if (m_TransportProfile != null)
        {
            if (m_TransportProfile.m_engine != null)
            {
                if (m_TransportProfile.m_engine.Occupied || m_TransportProfile.m_engine.Broken ||
                    !m_TransportProfile.m_engine.Exploitable)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            foreach (var wagon in m_TransportProfile.m_wagons)
            {
                if (wagon != null)
                {
                    if (wagon.Occupied || wagon.Broken)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Throttles Refresh: the counter drops by frame time, and once it reaches zero Refresh runs
    /// and the counter resets to UPDATE_DELAY.
    /// </summary>
    private void Update()
    {
        m_UpdateCounter -= Time.deltaTime;
        if (m_UpdateCounter > 0.0f)
        {
            return;
        }

        m_UpdateCounter = UPDATE_DELAY;
        Refresh();
    }

    /// <summary>
    /// Does nothing when no reward widget is assigned. Administration mode shows the tax silver
    /// amount. Contract mode reads the fixed reward of the live contract, or of a temporary one
    /// built from the data. It shows the first match in this order: first reward item, real money
    /// as gold, game money as silver, experience, otherwise a random-resource placeholder.
    /// </summary>
    private void RefreshReward()
    {
        if (!m_ResourceItem)
            return;

        if (m_Administration != null)
        {
            m_ResourceItem.Init(UIResourceItem.SILVER, m_Administration.GetTaxSilverAmount(), true);
        }
        else
        {
            Contract contract;
            if (m_Contract != null)
            {
                contract = m_Contract;
            }
            else
            {
                // A throwaway contract built only to read its reward; it is never registered.
                contract = new Contract(m_ContractData);
            }

            if (contract != null)
            {
                m_ResourceItem.gameObject.SetActive(true);
                var fixedReward = contract.GetFixedReward();
                if (fixedReward.m_Items != null && fixedReward.m_Items.Any())
                {
                    m_ResourceItem.Init(fixedReward.m_Items.First());
                }
                else if (fixedReward.m_RealMoney > 0)
                {
                    m_ResourceItem.Init(UIResourceItem.GOLD, fixedReward.m_RealMoney, true);
                }
                else if (fixedReward.m_GameMoney > 0)
                {
                    m_ResourceItem.Init(UIResourceItem.SILVER, fixedReward.m_GameMoney, true);
                }
                else if (fixedReward.m_Experience > 0)
                {
                    m_ResourceItem.Init(LocMan.GetStr("experience_label"), 900005, fixedReward.m_Experience);
                }
                else
                {
                    m_ResourceItem.Init(LocMan.GetStr("random_resource_label"), 900020, "???");
                }
            }
            else
            {
                m_ResourceItem.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Three cases. Administration shows the tax timer and a collect button only while tax can be
    /// pulled. A live contract that is not closed shows its remaining time and a button chosen by
    /// its state. Otherwise the row offers a restart with a temporary contract's duration as the
    /// timer.
    /// </summary>
    private void Refresh()
    {
        if (m_Administration != null)
        {
            // A negative remaining tax time is clamped to zero before formatting.
            m_Timer.text = Drameren.Tools.GetTimeFormat2(Mathf.Max(m_Administration.m_remainingTaxTime, 0.0f));

            if (m_Administration.CanTaxPull())
            {
                m_ContractButton.gameObject.SetActive(true);
                m_ButtonBackground.spriteName = "green_button";
                m_ButtonLabel.text = LocMan.GetStr("create_transport_button_label");
            }
            else
            {
                m_ContractButton.gameObject.SetActive(false);
            }
        }
        else if (m_Contract != null && m_Contract.State != ContractState.Closed)
        {
            m_Timer.text = Drameren.Tools.GetTimeFormat2(m_Contract.RemainingTime);
            if (m_Contract.State == ContractState.WaitingForComplete)
            {
                m_ContractButton.gameObject.SetActive(true);

                if (m_Contract.IsTransportContract())
                {
                    // Transport contracts waiting for completion always get a grey button,
                    // whatever the reward.
                    m_ButtonBackground.spriteName = "grey_button";
                }
                else if (ContractRewardUtility.CanCollectAnyPartOfReward(m_Contract))
                {
                    m_ButtonBackground.spriteName = "green_button";
                }
                else
                {
                    m_ButtonBackground.spriteName = "grey_button";
                }

                m_ButtonLabel.text = LocMan.GetStr("create_transport_button_label");
            }
            else if (m_Contract.State == ContractState.WaitingForClose)
            {
                m_ContractButton.gameObject.SetActive(true);
                if (ContractRewardUtility.CanCollectAnyPartOfReward(m_Contract))
                {
                    m_ButtonBackground.spriteName = "green_button";
                }
                else
                {
                    m_ButtonBackground.spriteName = "grey_button";
                }
                m_ButtonLabel.text = LocMan.GetStr("create_transport_button_label");
            }
            else if (m_Contract.State == ContractState.Created)
            {
                // A created contract gets the blue speed-up button only when its type is not 4 and
                // its fast-complete price is not empty.
                if (m_Contract.ItemData.m_transportType == 4)
                {
                    m_ContractButton.gameObject.SetActive(false);
                }
                else if (m_Contract.ItemData.GetFastCompletePrice().IsEmpty())
                {
                    m_ContractButton.gameObject.SetActive(false);
                }
                else
                {
                    m_ContractButton.gameObject.SetActive(true);
                    m_ButtonBackground.spriteName = "blue_button";
                    m_ButtonLabel.text = LocMan.GetStr("speedup_button_simple");
                }
            }
            else
            {
                m_ContractButton.gameObject.SetActive(false);
            }
        }
        else
        {
            // The button is green only when both checks pass. It stays active even when grey,
            // because RestartContract repeats the checks and shows the matching error.
            if (CheckTransport() && CheckMine())
            {
                m_ButtonBackground.spriteName = "green_button";
            }
            else
            {
                m_ButtonBackground.spriteName = "grey_button";
            }

            m_ContractButton.gameObject.SetActive(true);
            m_ButtonLabel.text = LocMan.GetStr("contracts_window_restart");
            var tempContract = new Contract(m_ContractData);
            if (tempContract != null)
            {
                m_Timer.text = Drameren.Tools.GetTimeFormat2(tempContract.Duration);
            }
            else
            {
                m_Timer.text = Drameren.Tools.GetTimeFormat2(0.0f);
            }
        }
    }
}
