/*
 * Runs one map quarter through its life cycle: WaitingForBuilding, then a timed Building phase,
 * then Working, then optional timed Upgrading phases that swap in the next item and return to
 * Working. Tick counts RemainingTime down and completes the current phase, while the rapid paths
 * charge a price to finish early through the same completion methods. In play mode, Initialize
 * resolves the item, registers the quarter with the quarter and route managers, and subscribes to
 * contract, zone and lock events. Store and Restore persist the item id, state, remaining time and
 * lock parameters. As a route node, it accepts links only once building has finished.
 */
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

[SelectionBase]
public sealed class MapQuarterLogic : MapStorageObjectLogic, IRapidObject, IUnique, IRouteNode
{
    public event System.Action<MapQuarterLogic> OnBuildingComplete;

    public event System.Action<MapQuarterLogic> OnUpgradingComplete;

    public event System.Action<MapQuarterLogic, MapQuarterState> OnStateChange;

    public event System.Action<MapQuarterLogic> OnAvailabilityChange;

    public event System.Action<float> OnUpdateTime;

    public event System.Action OnCloseRapidWindow;

    /// <summary>
    /// Backing field for State; assign through the property so that subscribers are notified.
    /// </summary>
    private MapQuarterState m_State;

    /// <summary>
    /// Current item definition, set from the profile's base item in Initialize and replaced by the
    /// next item when an upgrade completes.
    /// </summary>
    private MapQuarterItem m_Item;

    private Contract m_Contract;

    private GlobalMapZone m_GlobalMapZone;

    private ItemDynamicLockParametrContainer m_ItemDynamicLockParametrContainer;

    public MapQuarterProfile QuarterProfile
    {
        get
        {
            return Profile as MapQuarterProfile;
        }
    }

    public int ID
    {
        get
        {
            return ItemData.m_itemId;
        }
    }

    public float RemainingTime { get; private set; }

    public Contract ActiveContract
    {
        get
        {
            return ContractManager.Instance.GetContract(Id);
        }
    }

    public GlobalMapZone MapZone
    {
        get { return m_GlobalMapZone; }
    }

    public GameTile GameTile { get; private set; }

    public MapQuarterProfile MapQuarterProfile { get; private set; }

    /// <summary>
    /// Raises OnStateChange only when the value actually differs, so assigning the same state twice
    /// notifies once.
    /// </summary>
    public MapQuarterState State 
    {
        get
        {
            return m_State;
        }
        set
        {
            if (m_State != value)
            {
                m_State = value;

                if (OnStateChange != null)
                {
                    OnStateChange(this, m_State);
                }
            }
        }
    }
    public bool IsAvailable
    {
        get { return true; }
    }

    public bool IsLocked(bool checkDrop = false)
    {
        return m_ItemDynamicLockParametrContainer.Locked(checkDrop);
    }

    /// <summary>
    /// True in every state except WaitingForBuilding, so Building also counts as built here.
    /// </summary>
    public bool IsBuilt
    {
        get
        {
            return State != MapQuarterState.WaitingForBuilding;
        }
    }
    public bool HasUpgrade
    {
        get { return ItemData.m_upgradeItemId != 0; }
    }

    MapQuarterItem m_NextItemData;

    /// <summary>
    /// Looked up lazily from the current item's m_upgradeItemId and cached; CompleteUpgrading
    /// clears the cache so the following upgrade is resolved from the new item.
    /// </summary>
    public MapQuarterItem NextItemData
    {
        get
        {
            if (!HasUpgrade)
            {
                return null;
            }

            if (m_NextItemData == null)
            {
                m_NextItemData = PrefabData<ItemManager>.Instance.GetItem(ItemData.m_upgradeItemId) as MapQuarterItem;
            }

            return m_NextItemData;
        }
    }

    public MapQuarterItem ItemData
    {
        get
        {
            return m_Item;
        }
    }

    /// <summary>
    /// Profile setup and positioning also run outside play mode; item lookup, Routes, manager
    /// registration and event subscriptions happen only while playing, so those members stay null
    /// in the editor.
    /// </summary>
    public override void Initialize(MapObjectProfile profile)
    {
        base.Initialize(profile);
        MapQuarterProfile = profile as MapQuarterProfile;

        UpdatePos(GameGrid.TileIdToCoords(profile.m_TileId));

        if (Application.isPlaying)
        {
            var quarterProfile = profile as MapQuarterProfile;
            m_Item = PrefabData<ItemManager>.Instance.GetItem(quarterProfile.m_BaseItemId) as MapQuarterItem;

            Routes = new List<RouteLogic>();

            ContractManager.Instance.OnContractRegister += OnContractRegistered;
            ContractManager.Instance.OnContractUnregister += OnContractUnregistered;

            MapQuartersManager.Instance.RegisterQuarter(this);
            RouteManager.Instance.RegisterNode(this);

            // The zone is the first one whose building id list contains this quarter's item id;
            // when none matches, no zone event is subscribed.
            m_GlobalMapZone = GlobalMapZoneManager.Instance.Zones.FirstOrDefault(x => x.Item.m_mapBuildingIds.Contains(m_Item.m_itemId));

            if (m_GlobalMapZone != null)
            {
                m_GlobalMapZone.OpenedStateChange += OnGlobalMapZoneOpened;
            }

            GameTile = GameManager.Instance.m_gameGrid.GetTile(quarterProfile.m_TileId);

            // The lock container is built for the base item, before storage is initialised for the
            // same item.
            m_ItemDynamicLockParametrContainer = new ItemDynamicLockParametrContainer(m_Item);
            m_ItemDynamicLockParametrContainer.OnLockParametrChange += OnLockParametrChange;

            InitializeStorage(m_Item);
        }
    }

    /// <summary>
    /// Reacts only when the container reports locked: it locks every route whose head node is this
    /// quarter. It then raises OnStateChange with the unchanged state, because the State setter
    /// would stay silent for an equal value.
    /// </summary>
    private void OnLockParametrChange(ItemDynamicLockParametrContainer obj)
    {
        if (obj.Locked())
        {            
            foreach (var route in Routes)
            {
                if (route.HeadNode == this)
                {
                    route.PathLocked = true;
                }
            }

            if (OnStateChange != null)
            {
                OnStateChange(this, State);
            }
        }
    }

    private void OnGlobalMapZoneOpened(GlobalMapZone zone)
    {
        if (OnAvailabilityChange != null)
        {
            OnAvailabilityChange(this);
        }
    }

    /// <summary>
    /// Contracts are matched by this object's Id; close handlers are attached on register and
    /// detached on unregister.
    /// </summary>
    private void OnContractRegistered(ContractManager manager, Contract contract)
    {
        if (contract.Id == Id)
        {
            contract.OnClose += OnContractClosed;
        }
    }

    private void OnContractUnregistered(ContractManager manager, Contract contract)
    {
        if (contract.Id == Id)
        {
            contract.OnClose -= OnContractClosed;
        }
    }

    private void OnContractClosed(Contract contract)
    {

    }

    /// <summary>
    /// Counts down only during Building or Upgrading and clamps at zero. Example: RemainingTime 0.5
    /// with deltaTime 1 becomes -0.5, then 0, so OnUpdateTime reports 0 and the phase completes on
    /// this same tick. A phase that starts at 0 completes on the next tick without any decrement.
    /// </summary>
    public void Tick(float deltaTime)
    {
        if (RemainingTime > 0 && (State == MapQuarterState.Building || State == MapQuarterState.Upgrading))
        {
            RemainingTime -= deltaTime;

            if (RemainingTime < 0)
            {
                RemainingTime = 0;
            }
        }

        switch(State)
        {
            case MapQuarterState.Building:
                if (OnUpdateTime != null)
                {
                    OnUpdateTime(RemainingTime);
                }
                CheckCompleteBuild();
                break;
            case MapQuarterState.Upgrading:
                if (OnUpdateTime != null)
                {
                    OnUpdateTime(RemainingTime);
                }
                if (RemainingTime <= 0f)
                {
                    CompleteUpgrading();
                }
                break;
        }
    }

    private Pay GetStartBuildingPrice()
    {
        return ItemData.GetPrice(); 
    }

    /// <summary>
    /// Interactive check: shows a localized message on a wrong state and defers to
    /// Tools.CheckWithdraw, which receives ContinueAction. CanStartBuilding is the silent
    /// counterpart.
    /// </summary>
    public bool CheckStartBuilding(System.Action ContinueAction)
    {
        if (State != MapQuarterState.WaitingForBuilding)
        {
            UiUtility.ShowServiceMessageLocalized("invalid_state");
            return false;
        }

        if (!Tools.CheckWithdraw(GetStartBuildingPrice(), "shop_purpose_build", ItemData.m_itemNameKey, ContinueAction))
        {
            return false;
        }

        return true;
    }

    public bool CanStartBuilding()
    {
        if (State != MapQuarterState.WaitingForBuilding)
        {
            return false;
        }

        if (!GetStartBuildingPrice().CanWithdraw())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// When allowed, it withdraws the price, reports the build start, loads RemainingTime from the
    /// item's delivery time and then enters Building, which Tick counts down.
    /// </summary>
    public void StartBuilding()
    {
        Tools.DebugLog("StartBuilding", this);

       if (CanStartBuilding())
        {
            var pay = GetStartBuildingPrice();
            if (pay.CanWithdraw())
            {
                // Purchased real money is sampled before and after the withdrawal, and the
                // absolute difference is reported. Example: 120 before and 100 after reports 20.
                int oldVipMoneyValue = PlayerProfileManager.Instance.PurchasedMoneyReal;
                pay.Withdraw(GameTransactionContextType.mapQuarter, ItemData.m_itemId);
                StatisticsManager.Instance.ReportBridgeBuildStart(ItemData.m_itemId,pay,Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal-oldVipMoneyValue));
            }
        
            RemainingTime = ItemData.m_deliveryTime;
            State = MapQuarterState.Building;
        }
    }

    private void CheckCompleteBuild()
    {
        if (State == MapQuarterState.Building && RemainingTime <= 0f)
        {
            CompleteBuilding();
        }
    }

    /// <summary>
    /// StartWorking switches the state and sets up storage before OnBuildingComplete fires, so
    /// listeners see a Working quarter.
    /// </summary>
    private void CompleteBuilding()
    {
        StartWorking();

        if (OnBuildingComplete != null)
        {
            OnBuildingComplete(this);
        }
    }

    public bool CheckRapidCompleteBuilding()
    {
        if (State != MapQuarterState.Building)
        {
            UiUtility.ShowServiceMessageLocalized("invalid_state");
            return false;
        }

        // Rapid is handed over as the continuation action, and it dispatches on the state again
        // when it runs.
        return Tools.CheckWithdraw(RapidBuildingPrice, "shop_purpose_rapid_build", ItemData.m_itemNameKey, () => Rapid());
       
    }

    public void RapidCompleteBuilding() 
    {
        var pay = RapidBuildingPrice;
        if (pay.CanWithdraw())
        {
            int oldVipMoneyValue = PlayerProfileManager.Instance.PurchasedMoneyReal;
            pay.Withdraw(GameTransactionContextType.mapQuarter, ItemData.m_itemId);
            StatisticsManager.Instance.ReportBridgeBuildAccelerate(ItemData.m_itemId, pay, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldVipMoneyValue));
            CompleteBuilding();
        }
    }

    /// <summary>
    /// Hands itself to CheckWithdraw as the continuation action. Withdrawal, reporting and
    /// completion happen here only when CheckWithdraw returns true.
    /// </summary>
    private bool RapidBuilding()
    {
        Pay pay = RapidBuildingPrice;
        if (Tools.CheckWithdraw(pay, "shop_purpose_rapid_build", ItemData.m_itemNameKey, () => RapidBuilding()))
        {
            int oldVipMoneyValue = PlayerProfileManager.Instance.PurchasedMoneyReal;
            pay.Withdraw(GameTransactionContextType.mapQuarter, ItemData.m_itemId);
            StatisticsManager.Instance.ReportBridgeBuildAccelerate(ItemData.m_itemId, pay, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldVipMoneyValue));
            CompleteBuilding();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Storage is set up from ItemData as it is at this point, which after an upgrade is already
    /// the new item.
    /// </summary>
    public void StartWorking()
    {
        State = MapQuarterState.Working;
        SetupInitialStorage(ItemData);
    }

    /// <summary>
    /// Acts only from Working with an upgrade available. It charges the next item's price under the
    /// current item's id, then times the upgrade using the next item's delivery time.
    /// </summary>
    public void StartUpgrading()
    {
        if (State == MapQuarterState.Working && HasUpgrade)
        {
            NextItemData.GetPrice().Withdraw(GameTransactionContextType.mapQuarter, ItemData.m_itemId);

            RemainingTime = NextItemData.m_deliveryTime;

            State = MapQuarterState.Upgrading;

            SoundManager.Instance.PlaySound("sfx_025");
        }
    }

    /// <summary>
    /// Charges RapidUpgradingPrice, which is computed from the remaining time before
    /// CompleteUpgrading resets that time to zero.
    /// </summary>
    private bool RapidUpgrading()
    {
        if (State == MapQuarterState.Upgrading)
        {
            RapidUpgradingPrice.Withdraw(GameTransactionContextType.mapQuarter, ItemData.m_itemId);
            CompleteUpgrading();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Order matters: the item must be swapped and the cache cleared before StartWorking, so that
    /// storage and NextItemData refer to the upgraded item.
    /// </summary>
    private void CompleteUpgrading()
    {
        m_Item = NextItemData;
        m_NextItemData = null;
        RemainingTime = 0f;
        StartWorking();
        if (OnUpgradingComplete != null)
        {
            OnUpgradingComplete(this);
        }
    }

    /// <summary>
    /// X and y come from the tile's bottom coordinate; z is derived from the tile centre and offset
    /// by GameGrid.BuildingsLayer.
    /// </summary>
    void UpdatePos(Vector2 pos)
    {
        Vector3 coord = GameGrid.GetTileBottomCoord(pos);
        Vector3 centerCoord = GameGrid.GetTileCenterCoord(pos);
        float z = -((centerCoord.y + 6f) / -4592f * 10f + (6144f - centerCoord.x) / 4592f) + GameGrid.BuildingsLayer;
        coord.z = z;
        transform.position = coord;
    }

    /// <summary>
    /// Lock parameters are nested as their own dictionary under "dynamic_lock_parametr" and are
    /// written only when the container exists, that is, after a play-mode Initialize.
    /// </summary>
    public override void Store(Dictionary<string, object> gameData)
    {
        base.Store(gameData);
        gameData["id"] = Id;
        gameData["item_id"] = m_Item.m_itemId;
        gameData["state"] = (int)State;
        gameData["remaining_time"] = RemainingTime;
        if (m_ItemDynamicLockParametrContainer != null)
        {
            Dictionary<string, object> container = new Dictionary<string, object>();
            m_ItemDynamicLockParametrContainer.Store(container);
            gameData["dynamic_lock_parametr"] = container;
        }
    }

    /// <summary>
    /// Relies on Initialize having set m_Item, whose id is the default when "item_id" is missing. A
    /// missing "state" leaves the value 0 cast to MapQuarterState. Assigning State raises
    /// OnStateChange if the restored state differs.
    /// </summary>
    public override bool Restore(Dictionary<string, object> gameData)
    {
        if (!base.Restore(gameData))
        {
            return false;
        }
        m_Item = PrefabData<ItemManager>.Instance.GetItem(gameData.GetInt("item_id", m_Item.m_itemId)) as MapQuarterItem;
        int state = 0;
        gameData.TryGetInt("state", out state);
        State = (MapQuarterState)state;
        RemainingTime = gameData.GetFloat("remaining_time", 0f);

        if (m_ItemDynamicLockParametrContainer != null)
        {
            var container = gameData.GetData("dynamic_lock_parametr");
            if (container != null)
            {
                m_ItemDynamicLockParametrContainer.Restore(container);
            }
        }

        return true;
    }

    /// <summary>
    /// Dispatches the speed-up by state; any state other than Building or Upgrading only logs a
    /// warning and returns false.
    /// </summary>
    public bool Rapid()
    {
        switch (State)
        {
            case MapQuarterState.Building:
                {
                    return RapidBuilding();
                }
            case MapQuarterState.Upgrading:
                {
                    return RapidUpgrading();
                }
        }

        Debug.LogWarning("No handler for state = " + State.ToString());
        return false;
    }

    #region IRapidObject

    public float Timer
    { 
        get { return RemainingTime; }  
    }

    /// <summary>
    /// Pay.Empty is returned outside Building and Upgrading, so no price is shown when there is
    /// nothing to speed up.
    /// </summary>
    public Pay RapidPrice
    {
        get
        {
            if (State == MapQuarterState.Building)
            {
                return RapidBuildingPrice;
            }
            else if (State == MapQuarterState.Upgrading)
            {
                return RapidUpgradingPrice;
            }


            return Pay.Empty;
        }
    }

    /// <summary>
    /// Both rapid prices come from Tools.EvaluateRapidPrice, given the relevant item's
    /// fast-delivery price, the remaining time and that item's full delivery time. The upgrade
    /// price uses NextItemData, so it is meaningful only while an upgrade exists.
    /// </summary>
    private Pay RapidBuildingPrice
    {
        get { return Tools.EvaluateRapidPrice(ItemData.GetFastDeliveryPrice(), RemainingTime, ItemData.m_deliveryTime, ItemData.m_AccelerateAlwaysByMoney); }
    }

    private Pay RapidUpgradingPrice
    {
        get { return Tools.EvaluateRapidPrice(NextItemData.GetFastDeliveryPrice(), RemainingTime, NextItemData.m_deliveryTime, NextItemData.m_AccelerateAlwaysByMoney); }
    }

    public string TitleLabel
    {
        get { return LocMan.GetStr("fast_building_window_caption"); }
    }

    public string TimerLabel
    {
        get { return LocMan.GetStr("fast_complete_mine_building_time_label"); }
    }

    public string PriceLabel
    {
        get { return LocMan.GetStr("fast_building_price_label"); }
    }

    #endregion

    #region IRouteNode

    /// <summary>
    /// Checks run in order: availability, not yet built (offers the build window), still building
    /// (offers the rapid window). Working and Upgrading both allow linking.
    /// </summary>
    public CheckResult CanLinkRoute(RouteLogic route)
    {
        if (!IsAvailable)
        {
            return new CheckResult()
            {
                m_Success = false,
                m_Message = LocMan.GetStrFormat("map_quarter_not_available", LocMan.GetStr(ItemData.m_itemNameKey))
            };          
        }

        if (State == MapQuarterState.WaitingForBuilding)
        {
            return new CheckResult()
            {
                m_Success = false,
                m_Message = LocMan.GetStr("error_map_quarter_not_builded"),
                m_FixActionMessage = LocMan.GetStr("build_map_quarter"),
                m_FixAction = ()=>
                {
                    WindowsManager.Instance.OpenWindow("UIMapQuarterBuildWindow", this);
                }
            };
        }

        if (State == MapQuarterState.Building)
        {
            return new CheckResult()
            {
                m_Success = false,
                m_Message = LocMan.GetStr("error_map_quarter_not_builded"),
                m_FixActionMessage = LocMan.GetStr("rapid_build_map_quarter"),
                m_FixAction = () =>
                {
                    WindowsManager.Instance.OpenWindow("UIRapidWindow", this);
                }
            };
        }

        return new CheckResult()
        {
            m_Success = true
        };
    }

    /// <summary>
    /// Returns this quarter as the link target, or null when CanLinkRoute fails.
    /// </summary>
    public object LinkRoute(RouteLogic route)
    {
        return CanLinkRoute(route).m_Success ? this : null;
    }

    public List<RouteLogic> Routes { get; private set; }

    #endregion

    #region IUnique

    /// <summary>
    /// The interface Id is the base object id, unlike the public ID property, which returns the
    /// current item id.
    /// </summary>
    int IUnique.Id
    {
        get
        {

            return base.Id;
        }
    }

    public string Name
    {
        get { return LocMan.GetStr(ItemData.m_itemNameKey); }
    }

    public int TileId
    {
        get { return Profile.m_TileId; }
    }

    #endregion
}

[System.Serializable]
public sealed class MapQuarterProfile : MapObjectProfile
{
    public int m_BaseItemId;
    public int m_InstanceItemId;
    public bool m_Prebuilded;
    public int m_StartUpgradeLevel;
}
