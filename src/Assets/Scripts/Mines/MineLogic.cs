using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

/// <summary>
/// Логика рудника: строится, ждёт администратора и дорогу, работает по контрактам, истощается, продаётся.
/// </summary>
public class MineLogic : MapStorageObjectLogic, IRouteNode, IUnique, IRapidObject, ITestScriptEntity
{
    public event Action<MineLogic, MineState> OnStateChange;
    public event Action<MineLogic> OnAvailabilityChange;
    public event Action<MineLogic> OnResourceChange;
    public event Action<MineLogic, float> OnUpdateTimer;
    public event Action<MineLogic> OnBuildingComplete;
    public event Action<MineLogic> OnUpgradingComplete;
    public event Action OnCloseRapidWindow;
    public event Action<float> OnUpdateTime;

    private MineState m_State = MineState.Locked;
    private List<MineItem> m_UpgradeChain = new List<MineItem>();
    private GlobalMapZone m_MapZone;

    public MineProfile MineProfile
    {
        get { return Profile as MineProfile; }
    }

    public int GroupId
    {
        get { return MineProfile.m_GroupId; }
    }

    public int ID
    {
        get { return ItemData.m_itemId; }
    }

    public int TileId
    {
        get { return Profile.m_TileId; }
    }

    public string NameLocalizationKey
    {
        get { return ItemData.m_itemNameKey; }
    }

    public string Name
    {
        get { return LocMan.GetStr(NameLocalizationKey); }
    }

    public int UpgradeLevel { get; private set; }

    public MineItem ItemData
    {
        get { return m_UpgradeChain.Count > 0 ? m_UpgradeChain[Mathf.Min(UpgradeLevel, m_UpgradeChain.Count - 1)] : null; }
    }

    public MineItem NextItemData
    {
        get { return UpgradeLevel < m_UpgradeChain.Count - 1 ? m_UpgradeChain[UpgradeLevel + 1] : null; }
    }

    public float RemainingTime { get; private set; }

    public int ConsumedResource { get; private set; }

    // запас ресурса рудника; 0 - неисчерпаемый
    public int ResourceCapacity
    {
        get { return ItemData.m_capacity; }
    }

    public int RemainingResource
    {
        get { return Mathf.Max(0, ResourceCapacity - ConsumedResource); }
    }

    public List<RouteLogic> Routes { get; private set; }

    public GlobalMapZone MapZone
    {
        get { return m_MapZone; }
    }

    public bool IsAvailable
    {
        get { return m_MapZone == null || m_MapZone.Opened; }
    }

    public bool IsOpened
    {
        get { return IsAvailable && State != MineState.Locked; }
    }

    public bool IsBuilt
    {
        get { return State != MineState.Locked && State != MineState.WaitingForBuilding && State != MineState.Building; }
    }

    public MineState State
    {
        get { return m_State; }
        private set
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

    public override void Initialize(MapObjectProfile profile)
    {
        base.Initialize(profile);
        Routes = new List<RouteLogic>();
        m_UpgradeChain.Clear();
        for (MineItem item = PrefabData<ItemManager>.Instance.GetItem(MineProfile.m_BaseItemId) as MineItem; item != null && !m_UpgradeChain.Contains(item);
             item = item.m_upgradeItemId != 0 ? PrefabData<ItemManager>.Instance.GetItem(item.m_upgradeItemId) as MineItem : null)
        {
            m_UpgradeChain.Add(item);
        }
        InitializeStorage(ItemData);
        if (!Application.isPlaying)
        {
            return;
        }
        MineGroup group = GetComponentInParent<MineGroup>();
        int zoneId = group != null ? group.GlobalMapZoneId : 0;
        m_MapZone = GlobalMapZoneManager.Instance.Zones.FirstOrDefault(z => zoneId != 0 ? z.m_itemId == zoneId : z.Item != null && z.Item.m_mineGroupIds.Contains(GroupId));
        if (m_MapZone != null)
        {
            m_MapZone.OpenedStateChange += OnMapZoneOpened;
        }
        MineMapSprite[] groupMines = group != null ? group.GetMines() : new MineMapSprite[0];
        if (group != null && group.IsPrebuilded && groupMines.Length > 0 && groupMines[0] == GetComponent<MineMapSprite>())
        {
            UpgradeLevel = Mathf.Clamp(group.m_UpgradeLevel, 0, Mathf.Max(0, m_UpgradeChain.Count - 1));
            m_State = MineState.WaitForBuildRoute;
        }
        MineManager.Instance.RegisterMine(this);
        RouteManager.Instance.RegisterNode(this);
    }

    // вызывается менеджером после восстановления профиля, когда все маршруты созданы
    public void OnInstanceStart()
    {
        foreach (RouteLogic route in Routes)
        {
            route.StateChanged += OnRouteStateChanged;
        }
        MineMapSprite view = GetComponent<MineMapSprite>();
        if (view != null)
        {
            view.BindLogic(this);
        }
        CheckRoutes();
    }

    private void OnMapZoneOpened(GlobalMapZone zone)
    {
        if (OnAvailabilityChange != null)
        {
            OnAvailabilityChange(this);
        }
    }

    private void OnRouteStateChanged(RouteLogic route, RouteState state)
    {
        CheckRoutes();
    }

    private bool HasRoute(bool orUpgrading)
    {
        return Routes.Any(r => r.TailNode == (IRouteNode)this && (r.State == RouteState.Working || (orUpgrading && r.State == RouteState.Upgrading)));
    }

    // рудник начинает работать с первой построенной дорогой и работает, пока она есть (и пока её улучшают)
    private void CheckRoutes()
    {
        if (State == MineState.WaitForBuildRoute && HasRoute(false))
        {
            StartWorking();
        }
        else if (State == MineState.Working && !HasRoute(true))
        {
            State = MineState.WaitForBuildRoute;
        }
    }

    private void StartWorking()
    {
        SetupInitialStorage(ItemData);
        State = MineState.Working;
    }

    public void Unlock()
    {
        if (State == MineState.Locked)
        {
            RemainingTime = 0f;
            State = MineState.WaitingForBuilding;
        }
    }

    #region Building and upgrading

    public bool CheckStartBuilding(Action continueAction)
    {
        if (State != MineState.WaitingForBuilding)
        {
            UiUtility.ShowServiceMessageLocalized("invalid_state");
            return false;
        }
        return Tools.CheckWithdraw(ItemData.GetPrice(), "shop_purpose_build", ItemData.m_itemNameKey, continueAction);
    }

    public void StartBuilding()
    {
        Pay price = ItemData.GetPrice();
        if (State != MineState.WaitingForBuilding || !Tools.CanWithdraw(price))
        {
            return;
        }
        int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(price, GameTransactionContextType.mine, ItemData.m_itemId);
        StatisticsManager.Instance.ReportMineBuildUpgradeStart(ItemData.m_itemId, GroupId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
        RemainingTime = ItemData.m_deliveryTime;
        State = MineState.Building;
        CheckComplete();
    }

    public void StartUpgrading()
    {
        MineItem next = NextItemData;
        if (State != MineState.Working || next == null || !Tools.CanWithdraw(next.GetPrice()))
        {
            return;
        }
        int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(next.GetPrice(), GameTransactionContextType.mine, ItemData.m_itemId);
        StatisticsManager.Instance.ReportMineBuildUpgradeStart(next.m_itemId, GroupId, next.GetPrice(), Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
        RemainingTime = next.m_deliveryTime;
        State = MineState.Upgrading;
        CheckComplete();
    }

    public void Tick(float deltaTime)
    {
        if ((State != MineState.Building && State != MineState.Upgrading) || !LogicTimeManager.Instance.MineTimerEnabled)
        {
            return;
        }
        RemainingTime = Mathf.Max(0f, RemainingTime - deltaTime);
        if (OnUpdateTimer != null)
        {
            OnUpdateTimer(this, RemainingTime);
        }
        if (OnUpdateTime != null)
        {
            OnUpdateTime(RemainingTime);
        }
        CheckComplete();
    }

    private void CheckComplete()
    {
        if (RemainingTime > 0f)
        {
            return;
        }
        if (State == MineState.Building)
        {
            State = MineState.BuildingCompleted;
            if (OnBuildingComplete != null)
            {
                OnBuildingComplete(this);
            }
            ResourceItem resource = PrefabData<ItemManager>.Instance.GetItem(ItemData.m_resourceItemId) as ResourceItem;
            State = resource != null && MineManager.Instance.EvaluateRequiredMineAdministratorsNumber(resource) > 0 ? MineState.WaitAdministrator : MineState.WaitForBuildRoute;
            CheckRoutes();
        }
        else if (State == MineState.Upgrading)
        {
            UpgradeLevel++;
            State = MineState.UpgradingCompleted;
            StartWorking();
            CheckRoutes();
            if (OnUpgradingComplete != null)
            {
                OnUpgradingComplete(this);
            }
        }
        else
        {
            return;
        }
        if (OnCloseRapidWindow != null)
        {
            OnCloseRapidWindow();
        }
    }

    public void FinishWaitingForAdministrator()
    {
        if (State == MineState.WaitAdministrator)
        {
            State = MineState.WaitForBuildRoute;
            CheckRoutes();
        }
    }

    public int GetAcceptableAdministratorItemId()
    {
        ResourceItem resource = PrefabData<ItemManager>.Instance.GetItem(ItemData.m_resourceItemId) as ResourceItem;
        return resource != null ? resource.m_AdministartorItemid : 0;
    }

    #endregion

    #region Resource

    // добыча ресурса контрактом; исчерпанный рудник приходит в упадок
    public void ConsumeResource(int amount)
    {
        if (amount <= 0)
        {
            return;
        }
        ConsumedResource += amount;
        if (OnResourceChange != null)
        {
            OnResourceChange(this);
        }
        if (ResourceCapacity > 0 && ConsumedResource >= ResourceCapacity && State == MineState.Working)
        {
            State = MineState.Decaying;
        }
    }

    public void Recover(int amount)
    {
        ConsumedResource = Mathf.Max(0, ConsumedResource - Mathf.Max(0, amount));
        if (OnResourceChange != null)
        {
            OnResourceChange(this);
        }
        if (State == MineState.Decaying && (ResourceCapacity == 0 || ConsumedResource < ResourceCapacity))
        {
            State = MineState.WaitForBuildRoute;
            CheckRoutes();
        }
    }

    public bool CanSell()
    {
        return State == MineState.Decaying;
    }

    public Pay GetSellPrice()
    {
        return new Pay() { m_GameMoney = ItemData.m_priceGame / 2 };
    }

    // продажа истощённого рудника: рудник закрывается, группа открывает следующий
    public void Sell()
    {
        if (!CanSell())
        {
            return;
        }
        Tools.Deposit(GetSellPrice(), GameTransactionContextType.mine, ItemData.m_itemId, true);
        ConsumedResource = 0;
        UpgradeLevel = 0;
        RemainingTime = 0f;
        Storage.Clear();
        State = MineState.Locked;
    }

    public IEnumerable<ContractItem> GetAvailableContractsData()
    {
        return PrefabData<ItemManager>.Instance.GetItems<ContractItem>(ItemData.m_contractIds);
    }

    public List<Contract> GetActiveContracts()
    {
        List<Contract> result = new List<Contract>();
        foreach (RouteLogic route in Routes)
        {
            Contract contract = route.TailNode == (IRouteNode)this ? route.ActiveContract : null;
            if (contract != null && contract.State == ContractState.Active)
            {
                result.Add(contract);
            }
        }
        return result;
    }

    #endregion

    #region IRouteNode

    public CheckResult CanLinkRoute(RouteLogic route)
    {
        if (!IsAvailable)
        {
            return new CheckResult() { m_Success = false, m_Message = LocMan.GetStrFormat("mine_not_available", Name) };
        }
        if (!IsBuilt)
        {
            return new CheckResult()
            {
                m_Success = false,
                m_Message = LocMan.GetStr("error_mine_not_builded"),
                m_FixActionMessage = LocMan.GetStr("build_mine"),
                m_FixAction = () => WindowsManager.Instance.OpenWindow(State == MineState.Building ? "UIRapidWindow" : "UIMineBuildWindow", this)
            };
        }
        return new CheckResult() { m_Success = true };
    }

    public object LinkRoute(RouteLogic route)
    {
        return CanLinkRoute(route).m_Success ? this : null;
    }

    #endregion

    #region IRapidObject

    private float BaseTime
    {
        get { return State == MineState.Upgrading && NextItemData != null ? NextItemData.m_deliveryTime : ItemData.m_deliveryTime; }
    }

    public float Timer
    {
        get { return RemainingTime; }
    }

    public Pay RapidPrice
    {
        get
        {
            if (State != MineState.Building && State != MineState.Upgrading)
            {
                return Pay.Empty;
            }
            MineItem item = State == MineState.Upgrading && NextItemData != null ? NextItemData : ItemData;
            return Tools.EvaluateRapidPrice(item.GetFastDeliveryPrice(), RemainingTime, BaseTime, item.m_AccelerateAlwaysByMoney);
        }
    }

    public bool Rapid()
    {
        if (State != MineState.Building && State != MineState.Upgrading)
        {
            return false;
        }
        Pay price = RapidPrice;
        if (!Tools.CheckWithdraw(price, "shop_purpose_rapid_build", ItemData.m_itemNameKey, () => Rapid()))
        {
            return false;
        }
        int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(price, GameTransactionContextType.mine, ItemData.m_itemId);
        StatisticsManager.Instance.ReportMineBuildUpgradeAccelerate(ItemData.m_itemId, GroupId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
        RemainingTime = 0f;
        CheckComplete();
        return true;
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

    #region IStorable

    public override void Store(Dictionary<string, object> gameData)
    {
        base.Store(gameData);
        gameData["id"] = Id;
        gameData["state"] = (int)State;
        gameData["remaining_time"] = RemainingTime;
        gameData["upgrade_level"] = UpgradeLevel;
        gameData["consumed_resource"] = ConsumedResource;
    }

    public override bool Restore(Dictionary<string, object> gameData)
    {
        if (!base.Restore(gameData) || !gameData.ContainsKey("state"))
        {
            return false;
        }
        UpgradeLevel = Mathf.Clamp(gameData.GetInt("upgrade_level", 0), 0, Mathf.Max(0, m_UpgradeChain.Count - 1));
        RemainingTime = gameData.GetFloat("remaining_time", 0f);
        ConsumedResource = gameData.GetInt("consumed_resource", 0);
        InitializeStorage(ItemData);
        State = (MineState)gameData.GetInt("state", (int)MineState.Locked);
        return true;
    }

    #endregion

    int IUnique.Id
    {
        get { return Id; }
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
    {
        if (componentIdentifier == ComponentId.Own || componentIdentifier == ComponentId.BuildingShield)
        {
            gameObject.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        return false;
    }
}
