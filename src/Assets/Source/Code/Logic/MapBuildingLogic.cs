/*
 * A map building whose controller drives it from CanNotBuilded through Building to Working, and
 * from Working through Upgrading back to Working. StartBuilding and StartUpgrading charge a price
 * and set RemainingTime. Tick counts the timer down and completes the stage at zero, or a paid
 * rapid completion finishes it at once. Every completion goes through StartWorking, which loads
 * the contract item for the current upgrade level and starts that contract automatically when its
 * start price is empty. The upgrade chain is built once from the profile's base item, and
 * UpgradeLevel indexes into it. Store and Restore persist the state, timer and level.
 */
using System;
using UnityEngine;
using Drameren;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;

/// <summary>
/// <para>Логика объекта на карте</para>
/// <para>Контроллер здания</para>
/// </summary>
public sealed class MapBuildingLogic : MapObjectLogic, // Реализация логики объекта (экземпляр карты)
                                 IRapidObject, // Реализация ускорения
                                 IStorable, // Реализация хранения для сохранения и восстановления
                                 ITestScriptEntity
{
    /// <summary>
    /// Raised by CompleteBuilding after a timed or rapid build; prebuilding does not raise it.
    /// </summary>
    public event Action<MapBuildingLogic> OnBuildingComplete;
    /// <summary>
    /// Raised only when the State setter receives a value different from the current one.
    /// </summary>
    public event Action<MapBuildingLogic, MapBuildingState> OnStateChange;
    public event Action<MapBuildingLogic> OnAvailabilityChange;
    /// <summary>
    /// Raised on every Tick while Building or Upgrading, including the tick on which the timer
    /// reaches zero.
    /// </summary>
    public event Action<float> OnUpdateTime;
    public event Action OnCloseRapidWindow;

    //Данные

    public MapBuildingView m_View;

    public int m_ProfileId;

    private MapBuildingState m_State;

    /// <summary>
    /// The profile's base item; it is used only to start the upgrade chain.
    /// </summary>
    private MapBuildingItem m_Item;

    /// <summary>
    /// Reloaded in StartWorking and Restore so that it follows the contract of the current upgrade
    /// level.
    /// </summary>
    private ContractItem m_ContractItem;

    /// <summary>
    /// The first zone listing this building's item id, or null. Null means the building is always
    /// available.
    /// </summary>
    private GlobalMapZone m_GlobalMapZone;

    public MapBuildingProfile BuildingProfile
    {
        get
        {
            return Profile as MapBuildingProfile;
        }
    }

    /// <summary>
    /// Unlike Id, which contracts use, this is the item id of the current upgrade level, so it
    /// changes as UpgradeLevel grows.
    /// </summary>
    public int ID
    {
        get
        {
            return ItemData.m_itemId;
        }
    }

    /// <summary>
    /// Set from a delivery time, lowered by Tick while Building or Upgrading, and clamped at zero.
    /// </summary>
    public float RemainingTime { get; private set; }

    public Contract ActiveContract // Активный контракт данного здания
    {
        get
        {
            // Looked up by the building's Id on every read; null when no contract is registered
            // for it.
            return ContractManager.Instance.GetContract(Id);
        }
    }

    public ContractItem ContractItem
    {
        get
        {
            return m_ContractItem;
        }
    }

    /// <summary>
    /// Set only in play mode.
    /// </summary>
    public GameTile GameTile { get; private set; } //Виртуальная клетка на игровом поле

    public int UpgradeLevel { get; private set; }
    public List<MapBuildingItem> UpgradesItemData { get; private set; }
    /// <summary>
    /// For a chain of 3 items, level 0 gives item 1 and level 1 gives item 2. Level 2 gives null
    /// because 2 &lt; 2 is false, so the building cannot upgrade further.
    /// </summary>
    public MapBuildingItem NextItemData
    {
        get
        {
            return UpgradeLevel < UpgradesItemData.Count - 1 ? UpgradesItemData[UpgradeLevel + 1] : null;
        }
    }

    // Создаёт и возвращает список возможных улучшений для данного здания
    private List<MapBuildingItem> ExtractUpgradeChainItemData(int baseItemId) // (baseItemId) идентификатор базового здания
    {
        ItemManager itemManager = PrefabData<ItemManager>.Instance; // данные для предмета (префаба)
        List<MapBuildingItem> res = new List<MapBuildingItem>();
        MapBuildingItem cur = itemManager.GetItem(baseItemId) as MapBuildingItem; // текущий предмет цепочки
        while (cur != null)
        {
            res.Add(cur); // добавляем в список
            if (res.Count > 10) // если в цепочке больше 10 улучшений, прерываем
            {
                break;
            }
            cur = itemManager.GetItem(cur.m_upgradeItemId) as MapBuildingItem; // переходим к следующему улучшению
        }
        return res;
    }

    /// <summary>
    /// Returns Pay.Empty at the last level, because RapidUpgradingPrice dereferences NextItemData.
    /// </summary>
    public Pay GetRapidCompleteUpgradingPrice()
    { // цена ускорения улучшения
        if (NextItemData != null)
        {
            return RapidUpgradingPrice;
        }
        return Pay.Empty; // если улучшать некуда, цена пустая
    }

    public bool CanStartUpgrading() // можно улучшить?
    {
        // Requires Working state, a next level whose unlock check passes with a null argument, and
        // enough funds for the next level's price.
        return State == MapBuildingState.Working && NextItemData != null && NextItemData.CheckUnlock(null) && Tools.CanWithdraw(GetStartUpgradingPrice());
    }

    public Pay GetStartUpgradingPrice() // цена начала улучшения
    {
        if (NextItemData != null)
        {
            return NextItemData.GetPrice();
        }
        return Pay.Empty;
    }

    /// <summary>
    /// Setting a value equal to the current one does nothing, so listeners are not told twice.
    /// </summary>
    public MapBuildingState State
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
        get
        {
            if (m_GlobalMapZone == null)
            {
                return true;
            }
            return m_GlobalMapZone.Opened;
        }
    }

    public MapBuildingItem ItemData
    {
        get
        {
            // UpgradeLevel must stay within the chain's bounds, including after Restore; this
            // indexer does not clamp it.
            return UpgradesItemData[UpgradeLevel];
        }
    }

    public override void Initialize(MapObjectProfile profile)
    {
        // Order matters here. The chain must exist before ItemData can be read, and at this point
        // UpgradeLevel is still 0, so the contract item and zone come from the base level. The
        // position update runs in the editor too.
        base.Initialize(profile);
        MapBuildingProfile prof = profile as MapBuildingProfile;
        m_Item = (PrefabData<ItemManager>.Instance.GetItem(prof.m_BaseItemId) as MapBuildingItem);
        UpgradesItemData = ExtractUpgradeChainItemData(m_Item.m_itemId); // (Извлечение предметов здания)
        m_ContractItem = (PrefabData<ItemManager>.Instance.GetItem(ItemData.m_contractId) as ContractItem);
        UpdatePos(GameGrid.TileIdToCoords(profile.m_TileId)); // Обновление данных о расположении объекта на карте
        if (Application.isPlaying)
        {
            // Lets the building follow its own contract's OnClose; the handlers filter contracts
            // by Id.
            ContractManager.Instance.OnContractRegister += OnContractRegistered; // подписываемся на получение сигнала, что создается контракт
            ContractManager.Instance.OnContractUnregister += OnContractUnregistered; // подписываемся на получение сигнала, что контракт завершен

            MapBuildingsManager.Instance.RegisterBuilding(this); // занесение информации в контроллер зданий
            // Matches zones against the current, base-level item id.
            m_GlobalMapZone = GlobalMapZoneManager.Instance.Zones.FirstOrDefault(x => x.Item.m_mapBuildingIds.Contains(ItemData.m_itemId)); // зона, содержащая это здание

            if (m_GlobalMapZone != null) // если зона существует
            {
                m_GlobalMapZone.OpenedStateChange += OnGlobalMapZoneOpened; // подписываемся на открытие конкретной зоны
            }
            GameTile = GameManager.Instance.m_gameGrid.GetTile(prof.m_TileId); //Подхватываем игровую клетку на игровом поле
            if (m_View != null)
            {
                m_View.BindLogic(this); // привязываем представление
            }
            // A prebuilt profile goes straight to Working, which may start a free contract.
            if (BuildingProfile != null && BuildingProfile.m_Prebuilded) // если профиль здания существует + он предстроен => вызываем метод для предстроенного здания
            {
                PrebuildMapBuilding();
            }
        }
    }

    /// <summary>
    /// The price and timer come from NextItemData. UpgradeLevel is not raised yet, so ItemData
    /// stays the current level during the upgrade. Any running contract is force-closed;
    /// OnContractClosed then returns early because State is already Upgrading.
    /// </summary>
    public void StartUpgrading() // начать улучшение
    {
        if (CanStartUpgrading())
        {
            var price = GetStartUpgradingPrice(); // цена для начала улучшения
            Tools.Withdraw(price, GameTransactionContextType.mapBuilding, ItemData.m_itemId); // снять стоимость за покупку
            RemainingTime = NextItemData.m_deliveryTime; // время до улучшения = время доставки
            State = MapBuildingState.Upgrading; // состояние - улучшение
            SoundManager.Instance.PlaySound("sfx_025");
            if (ActiveContract != null) // если контракт существует - закрыть его
            {
                ActiveContract.ForcedClose();
            }
        }
    }

    /// <summary>
    /// Raises the level first so that StartWorking loads the contract of the new level.
    /// </summary>
    private void Upgrading()
    {
        UpgradeLevel += 1;
        StartWorking();
    }

    public bool CanCompleteUpgrading() // Можно ли закончить улучшение
    {
        // Needs both Upgrading state and an exhausted timer.
        return State == MapBuildingState.Upgrading && RemainingTime <= 0f;
    }

    public void CompleteUpgrading() // Улучшение закончено
    {
        if (CanCompleteUpgrading())
        {
            Upgrading();
        }
    }

    public bool CanRapidCompleteUpgrading()
    { // если состояние - улучшение, то проверка на возможность оплаты ускорения
        return State == MapBuildingState.Upgrading && Tools.CanWithdraw(GetRapidCompleteUpgradingPrice());
    }

    /// <summary>
    /// Charges the rapid price and completes at once, whatever time remains.
    /// </summary>
    public void RapidCompleteUpgrading() // Закончить улучшение с помощью ускорения
    {
        if (CanRapidCompleteUpgrading())
        {
            var price = GetRapidCompleteUpgradingPrice(); // получаем цену ускорения
            Tools.Withdraw(price, GameTransactionContextType.mapBuilding, ItemData.m_itemId); // снятие цены с кошелька
            Upgrading(); // завершаем улучшение
        }
    }

    private void OnGlobalMapZoneOpened(GlobalMapZone zone) // при открытии зоны сообщаем об изменении доступности
    {
        if (OnAvailabilityChange != null)
        {
            OnAvailabilityChange(this);
        }
    }

    /// <summary>
    /// Contracts are matched by the building's Id, so only this building's contract gets the
    /// OnClose handler.
    /// </summary>
    private void OnContractRegistered(ContractManager manager, Contract contract) // при регистрации контракта этого здания подписываемся на его закрытие
    {
        if (contract.Id == Id)
        {
            contract.OnClose += OnContractClosed;
        }
    }

    private void OnContractUnregistered(ContractManager manager, Contract contract) // при снятии контракта этого здания отписываемся от его закрытия
    {
        if (contract.Id == Id)
        {
            contract.OnClose -= OnContractClosed;
        }
    }

    /// <summary>
    /// The temporary contract is built only to read its start price. A closed contract is restarted
    /// automatically only if it is free and the building is still Working.
    /// </summary>
    private void OnContractClosed(Contract contract) // Контракт закрыт => если здание работает и новый контракт бесплатный, запускаем его
    {
        if (State != MapBuildingState.Working)
        {
            return;
        }
        ContractData data = new ContractData(this, m_ContractItem);
        Contract newContract = new Contract(data);
        if (newContract.GetStartPrice().IsEmpty())
        {
            StartContract();
        }
    }

    /// <summary>
    /// The timer is lowered before the state switch, so completion can happen on the same tick.
    /// Example: 0.5 left and deltaTime 1 gives -0.5, which is clamped to 0, and the stage completes
    /// in this call.
    /// </summary>
    public void Tick(float deltaTime) // Глобальный таймер
    {
        if (RemainingTime > 0f) // если остаток времени больше 0
        {
            if (State == MapBuildingState.Building || State == MapBuildingState.Upgrading) // если состояние - строительство или улучшение
            {
                RemainingTime -= deltaTime; // отсчитывает вычитанием
                if (RemainingTime < 0f)
                {
                    RemainingTime = 0f;
                }
            }
        }
        switch (State)
        {
            case MapBuildingState.Building:
                if (OnUpdateTime != null)
                {
                    OnUpdateTime(RemainingTime);
                }
                CheckCompleteBuild();
                break;
            case MapBuildingState.Upgrading:
                if (OnUpdateTime != null)
                {
                    OnUpdateTime(RemainingTime);
                }
                CompleteUpgrading();
                break;
        }
    }

    private Pay GetStartBuildingPrice()
    {
        return ItemData.GetPrice();
    }

    /// <summary>
    /// Reports an invalid state through a UI message. The price check and the ContinueAction are
    /// handed to Tools.CheckWithdraw, and false is returned when it rejects.
    /// </summary>
    public bool CheckStartBuilding(Action ContinueAction)
    {
        if (State != MapBuildingState.CanNotBuilded)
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
        return State == MapBuildingState.CanNotBuilded && Tools.CanWithdraw(GetStartBuildingPrice());
    }

    /// <summary>
    /// The real-money part sent to statistics is the absolute change in PurchasedMoneyReal across
    /// the withdrawal. For example, 50 before and 30 after reports 20.
    /// </summary>
    public void StartBuilding()
    {
        Tools.DebugLog("StartBuilding", this);
        if (CanStartBuilding())
        {
            var price = GetStartBuildingPrice();
            if (Tools.CanWithdraw(price))
            {
                var ex = PlayerProfileManager.Instance.PurchasedMoneyReal;
                Tools.Withdraw(price, GameTransactionContextType.mapBuilding, ItemData.m_itemId);
                StatisticsManager.Instance.ReportBridgeBuildStart(ItemData.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - ex));
            }
            // The build time is the current level's delivery time.
            RemainingTime = ItemData.m_deliveryTime;
            State = MapBuildingState.Building;
        }
    }

    private void CheckCompleteBuild()
    {
        if (State == MapBuildingState.Building && RemainingTime <= 0f)
        {
            CompleteBuilding();
        }
    }

    /// <summary>
    /// StartWorking runs before the event, so listeners of OnBuildingComplete already see Working
    /// state.
    /// </summary>
    private void CompleteBuilding()
    {
        StartWorking();
        if (OnBuildingComplete != null)
        {
            OnBuildingComplete(this);
        }
    }

    /// <summary>
    /// Passes Rapid as the continuation for Tools.CheckWithdraw.
    /// </summary>
    public bool CheckRapidCompleteUpgrading()
    {
        if (State != MapBuildingState.Upgrading)
        {
            UiUtility.ShowServiceMessageLocalized("invalid_state");
            return false;
        }
        if (!Tools.CheckWithdraw(GetRapidCompleteUpgradingPrice(), "shop_purpose_rapid_upgrade", ItemData.m_itemNameKey, delegate
        {
            Rapid();
        }))
        {
            return false;
        }
        return true;
    }

    public bool CheckRapidCompleteBuilding()
    {
        if (State != MapBuildingState.Building)
        {
            UiUtility.ShowServiceMessageLocalized("invalid_state");
            return false;
        }
        if (!Tools.CheckWithdraw(RapidBuildingPrice, "shop_purpose_rapid_build", ItemData.m_itemNameKey, delegate
        {
            Rapid();
        }))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Does not check State itself. Rapid calls it only after CheckRapidCompleteBuilding has
    /// confirmed Building state.
    /// </summary>
    public void RapidCompleteBuilding()
    {
        var ex = RapidBuildingPrice;
        if (Tools.CanWithdraw(ex))
        {
            var current = PlayerProfileManager.Instance.PurchasedMoneyReal;
            Tools.Withdraw(ex, GameTransactionContextType.mapBuilding, ItemData.m_itemId);
            StatisticsManager.Instance.ReportBridgeBuildAccelerate(ItemData.m_itemId, ex, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - current));
            CompleteBuilding();
        }
    }

    /// <summary>
    /// Skips buildings that are already Working, so a second call does not try to start another
    /// contract.
    /// </summary>
    public void PrebuildMapBuilding()
    {
        if (State != MapBuildingState.Working)
        {
            StartWorking();
        }
    }

    /// <summary>
    /// A free contract is started before State becomes Working, so OnStateChange listeners see the
    /// contract already running. StartContract still refuses if a contract is active.
    /// </summary>
    private void StartWorking()
    {
        m_ContractItem = (PrefabData<ItemManager>.Instance.GetItem(ItemData.m_contractId) as ContractItem);
        ContractData data = new ContractData(this, m_ContractItem);
        Contract newContract = new Contract(data);
        if (newContract.GetStartPrice().IsEmpty())
        {
            StartContract();
        }
        State = MapBuildingState.Working;
    }

    /// <summary>
    /// Allows one contract at a time. If the price cannot be paid, nothing is registered and no
    /// message is shown.
    /// </summary>
    public void StartContract()
    {
        if (ActiveContract != null)
        {
            Debug.LogWarning("Cannot Start Contract. Contract is running");
            return;
        }
        ContractData data = new ContractData(this, m_ContractItem);
        Contract newContract = new Contract(data);
        Pay price = newContract.GetStartPrice();
        if (Tools.CanWithdraw(price))
        {
            var ex = PlayerProfileManager.Instance.PurchasedMoneyReal;
            Tools.Withdraw(price, GameTransactionContextType.mapBuilding, ItemData.m_itemId);
            StatisticsManager.Instance.ReportContractStart(m_ContractItem.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - ex));
            ContractManager.Instance.RegisterContract(newContract);
            newContract.Execute();
        }
    }

    /// <summary>
    /// The x and y come from the tile's bottom point; z is recomputed from the tile centre. At a
    /// centre of x 6144 and y -6 both terms are zero, so z equals BuildingsLayer. Each unit of y
    /// moves z ten times as much as a unit of x.
    /// </summary>
    private void UpdatePos(Vector2 pos)
    {
        Vector3 camPos = GameGrid.GetTileBottomCoord(pos);
        Vector3 internalPos = GameGrid.GetTileCenterCoord(pos);
        float distToCenter = (internalPos.y + 6f) / -4592f * 10f + (6144f - internalPos.x) / 4592f;
        float z = -distToCenter + GameGrid.BuildingsLayer;
        camPos.z = z;
        transform.position = camPos;
    }

    private void Update()
    {

    }

    // Реализация сохранения и восстановления
    public void Store(Dictionary<string, object> gameData)
    {
        // Restore reads back state, remaining_time and upgrade_level but not id.
        gameData["id"] = Id; // id объекта
        gameData["state"] = (int)State; // нужно записать, чтобы при перезагрузке игры сохранилось текущее состояние объекта
        gameData["remaining_time"] = RemainingTime; // нужно записать, чтобы при перезагрузке игры сохранились глобальные таймеры
        gameData["upgrade_level"] = UpgradeLevel; // нужно записать, чтобы при перезагрузке игры сохранился уровень объекта
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        int state = 0;
        gameData.TryGetInt("state", out state);
        UpgradeLevel = gameData.GetInt("upgrade_level", 0);
        RemainingTime = gameData.GetFloat("remaining_time", 0f);
        // Goes through the setter, so OnStateChange fires if the restored state differs from the
        // current one.
        State = (MapBuildingState)state;
        // A prebuilt building is forced back to Working unless it is mid-upgrade, in which case it
        // keeps its restored timer.
        if (BuildingProfile != null && BuildingProfile.m_Prebuilded && State != MapBuildingState.Upgrading)
        {
            PrebuildMapBuilding();
        }
        // Reloads the contract item for the restored upgrade level.
        if (ItemData != null)
        {
            m_ContractItem = (PrefabData<ItemManager>.Instance.GetItem(ItemData.m_contractId) as ContractItem);
        }
        if (m_View != null)
        {
            m_View.Refresh();  //Обновление вида здания
        }
        return true;
    }

    #region IRapidObject support

    /// <summary>
    /// Only Building and Upgrading can be completed rapidly; any other state returns false.
    /// </summary>
    public bool Rapid()
    {
        if (State == MapBuildingState.Building)
        {
            if (CheckRapidCompleteBuilding())
            {
                RapidCompleteBuilding();
                return true;
            }
        }
        else if (State == MapBuildingState.Upgrading && CheckRapidCompleteUpgrading())
        {
            RapidCompleteUpgrading();
            return true;
        }
        return false;
    }

    public float Timer
    {
        get
        {
            return RemainingTime;
        }
    }

    /// <summary>
    /// Gives the price of whichever stage is running, and Pay.Empty otherwise.
    /// </summary>
    public Pay RapidPrice
    {
        get
        {
            if (State == MapBuildingState.Building)
            {
                return RapidBuildingPrice;
            }
            if (State == MapBuildingState.Upgrading)
            {
                return RapidUpgradingPrice;
            }
            return Pay.Empty;
        }
    }

    private Pay RapidBuildingPrice
    {
        get
        {
            // Passes the current level's fast-delivery price, the remaining time and the full
            // delivery time to Tools.EvaluateRapidPrice.
            return Tools.EvaluateRapidPrice(ItemData.GetFastDeliveryPrice(), RemainingTime, ItemData.m_deliveryTime, ItemData.m_AccelerateAlwaysByMoney);
        }
    }

    private Pay RapidUpgradingPrice
    {
        get
        {
            // Uses the target level's data, so a next level must exist.
            return Tools.EvaluateRapidPrice(NextItemData.GetFastDeliveryPrice(), RemainingTime, NextItemData.m_deliveryTime, NextItemData.m_AccelerateAlwaysByMoney);
        }
    }

    public string TitleLabel
    {
        get
        {
            return LocMan.GetStr("fast_building_window_caption");
        }
    }

    public string TimerLabel
    {
        get
        {
            return LocMan.GetStr("fast_complete_mine_building_time_label");
        }
    }

    public string PriceLabel
    {
        get
        {
            return LocMan.GetStr("fast_building_price_label");
        }
    }
    #endregion

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.Own)
        {
            // Sends the event to the view's shield rather than to this GameObject, so m_View must
            // be bound.
            m_View.GetShield().SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        return false;
    }
}
