/*
 * Keeps the runtime state of one city screen: the quarters and building zones made from its
 * profile, the city reputation, and the contracts that are waiting to be completed or closed. The
 * constructor runs Initialize. Initialize picks a quarter class for each quarter profile by its
 * item type and indexes the quarter by profile id. In play mode it also subscribes to quarter
 * events, contract registration and zone openings, and re-raises quarter events with this screen
 * attached. Restore must run after Initialize, because it finds saved quarters through the lookup
 * that Initialize fills and then marks their zones as built. Starting a build checks first and
 * then switches the zone to Builded and disabled; destroying a quarter returns the zone to
 * WaitForBuild and enabled. The city level comes from the administration quarter's item level, and
 * that level picks the reputation cap and prices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;
using GameEconomyDataBase;

public class CityScreenLogic : IStorable {
    #region privates

    /// <summary>
    /// Not serialized; it is saved and loaded through Store and Restore under the "cityReputation"
    /// key. AddReputation keeps it between 0 and the current level's cap, BuyReputation sets it to
    /// the cap, and LevelUp sets it back to 0.
    /// </summary>
    [NonSerialized] private int _currentReputation;

    /// <summary>
    /// Filled from Profile.m_BuildingZones in Initialize. A quarter's m_zoneBuildingId is matched
    /// against a zone's m_itemId here; 0 means the quarter has no zone.
    /// </summary>
    private List<BuildingZoneLogic> m_buildingZones = new List<BuildingZoneLogic>();
    private List<BaseQuarterLogic> m_quarters = new List<BaseQuarterLogic>();
    /// <summary>
    /// Keyed by the quarter profile's m_Id, not by the quarter item id. If two profiles share an
    /// id, the later one replaces the earlier one here, but both stay in m_quarters.
    /// </summary>
    private Dictionary<int, BaseQuarterLogic> m_QuartersLookup = new Dictionary<int, BaseQuarterLogic>();
    private List<ResidentialQuarterLogic> m_residentialQuarters = new List<ResidentialQuarterLogic>();
    /// <summary>
    /// Quarters whose first fixed reward item may overload the inventory sit at the front. While
    /// the list holds two or more entries it is reordered on every inventory add or remove.
    /// </summary>
    public List<Contract> m_completedContracts;
    /// <summary>
    /// Filled on first read by m_item; not serialized.
    /// </summary>
    [NonSerialized] private CityItem _item;

    #endregion

    /// <summary>
    /// Profile must be set before Initialize, which reads Profile.m_Quarters, m_BuildingZones and
    /// CityItemId.
    /// </summary>
    public CityScreenLogic(CityScreenProfile profile) {
        Profile = profile;
        Initialize();
    }

    #region events

    /// <summary>
    /// Raised only when the CityLogic given to BindCityLogic raises its own OnBecomeAvailable.
    /// </summary>
    public event Action OnBecomeAvailable;
    public event Action OnCompletedContractsChanged;

    public event Action<CityScreenLogic, BaseQuarterLogic> StartBuildingQuarterEvent;
    public event Action<CityScreenLogic, BuildingZoneLogic, bool> OnEnableBuildingZone;

    /// <summary>
    /// Raised by LevelUp with the level read at that moment.
    /// </summary>
    public event Action<CityScreenLogic, int> OnUpdateCityLevel;

    public event Action<CityScreenLogic> OnUpdateCityReputation;

    public event Action<CityScreenLogic, BaseQuarterLogic, QuarterState, QuarterState> OnCityQuarterStateChanged;

    public event Action<CityScreenLogic, BaseQuarterLogic> OnCityQuarterBuildingCompleted;

    public event Action<CityScreenLogic, BaseQuarterLogic> OnCityQuarterUpgradingCompleted;

    public event Action<CityScreenLogic, BaseQuarterLogic> OnDestroyQuarter;

    /// <summary>
    /// Raised by AddReputation with the raw amount, before clamping, so listeners see what was
    /// requested rather than what was applied.
    /// </summary>
    public event Action<CityScreenLogic, int> OnAddReputation;

    #endregion

    #region public properties

    public CityScreenProfile Profile { get; private set; }

    public int CityItemId {
        get { return Profile.m_CityItemId; }
    }

    public List<BaseQuarterLogic>    Quarters     { get { return m_quarters; } }
    public List<BuildingZoneLogic>   BuildingZones  { get { return m_buildingZones; } }
    public List<ResidentialQuarterLogic>   ResidentialQuarters  { get { return m_residentialQuarters; } }

    // Current city
    public CityLogic CityLogic { get; private set; }

    // Reputation on this city screen
    public int m_reputation {
        get { return _currentReputation; }
    }

    // Total reputation necessary for the city level up
    public int m_maxReputationForCurrentLevel {
        // Falls back to 0 when m_level is past the last entry; AddReputation then clamps
        // reputation to 0. Example: administration item level 3 gives m_level 2, and with only two
        // entries this returns 0.
        get { return (m_level < m_item.m_reputationLevels.Length) ? m_item.m_reputationLevels[m_level].m_reputation : 0; }
    }

    public CityItem.ReputationLevel m_reputationLevel {
        get { return (m_level < m_item.m_reputationLevels.Length) ? m_item.m_reputationLevels[m_level] : null; }
    }

    public bool IsMaxReputationLevel {
        // True on the last entry and on any level past it; with an empty array, Length - 1 is -1,
        // so it is always true.
        get { return (m_level >= m_item.m_reputationLevels.Length - 1); }
    }

    // Money for reputation increase
    public int m_priceGameReputationIncrease {
        get { return (m_level < m_item.m_reputationLevels.Length) ? m_item.m_reputationLevels[m_level].m_priceMoneyGame : 0; }
    }

    public int m_priceRealReputationIncrease {
        get { return (m_level < m_item.m_reputationLevels.Length) ? m_item.m_reputationLevels[m_level].m_priceMoneyReal : 0; }
    }

    // Current city level
    public int m_level {
        // The administration item level minus one, so item level 1 is city level 0. Without an
        // administration quarter the level is 0.
        get { return (AdministartionQuarter != null) ? (AdministartionQuarter.m_item.m_itemLevel - 1) : 0; }
    }

    public CityItem m_item {
        // Uses an "as" cast, so a missing item or one of another type gives null. A null result is
        // not cached and the lookup runs again on the next read.
        get { return _item ?? (_item = PrefabData<ItemManager>.Instance.GetItem(CityItemId) as CityItem); }
    }

    // city administartion quarter
    public AdministrationQuarterLogic AdministartionQuarter {
        // Set in Initialize for each Administartion quarter, so if there are several, the last one
        // in profile order wins.
        get; private set;
    }

    #endregion

    #region public methods

    /// <summary>
    /// Forwards the start to each quarter in the order the profile listed them.
    /// </summary>
    public void OnInstanceStart() {
        //Запускаем кварталы
        foreach (var quarter in Quarters) {
            quarter.OnInstanceStart();
        }
    }

    /// <summary>
    /// Each call adds another handler to the city's event; binding twice makes OnBecomeAvailable
    /// fire twice.
    /// </summary>
    public void BindCityLogic(CityLogic cityLogic) {
        CityLogic = cityLogic;
        cityLogic.OnBecomeAvailable += HandleOnBecomeAvailable;
    }

    private void HandleOnBecomeAvailable() {
        if (OnBecomeAvailable != null)
            OnBecomeAvailable();
    }

    public BaseQuarterLogic[] GetQuarters() {
        // Quarters with no zone (m_zoneBuildingId 0) come first, then quarters grouped by zone in
        // ascending zone item level. OrderBy is stable, so zones of equal level keep their list
        // order. Example: zones Z1 (level 2) and Z2 (level 1) give [no-zone quarters, Z2 quarters,
        // Z1 quarters]. A quarter whose zone id matches no zone is left out.
        var buildingZones = BuildingZones.OrderBy(bz => bz.m_item.m_itemLevel);
        var quarters = Quarters.Where(q => q.m_zoneBuildingId == 0).ToList();
        foreach(var buildingZone in buildingZones) {
            var buildingQuarters = Quarters.Where(q => q.m_zoneBuildingId == buildingZone.m_itemId);
            quarters.AddRange(buildingQuarters);
        }
        return quarters.ToArray();
    }

    /// <summary>
    /// Each distinct quarter item id is checked once with CheckQuarterForBuild, and the result is
    /// remembered in one of the two id lists. A quarter is returned when its item passes and its
    /// own profile is marked m_AvailablForBuild. The result follows GetQuarters order, and calling
    /// with no types returns an empty array.
    /// </summary>
    public BaseQuarterLogic[] GetAvalableForBuildingQuarters(params QuarterItem.QuarterType[] quarterTypes) {
        var result = new List<BaseQuarterLogic>();
        var availableQuarterIDs = new List<int>();
        var unavailableQuarterIDs = new List<int>();
        foreach (BaseQuarterLogic quarter in GetQuarters().Where(q => quarterTypes.Contains(q.m_item.m_type))) {
            int qid = quarter.m_item.m_itemId;
            if (!availableQuarterIDs.Contains(qid) && !unavailableQuarterIDs.Contains(qid)) {
                if (CheckQuarterForBuild(qid))
                        availableQuarterIDs.Add(qid);
                else    unavailableQuarterIDs.Add(qid);
            }
            if (availableQuarterIDs.Contains(qid) && quarter.Profile.m_AvailablForBuild)
                result.Add(quarter);
        }
        return result.ToArray();
    }

    public BaseQuarterLogic[] GetQuarters(params QuarterItem.QuarterType[] quarterTypes) {
        var result = GetQuarters().Where(q => quarterTypes.Contains(q.m_item.m_type)).ToList();

        return result.ToArray();
    }

    public BaseQuarterLogic GetQuarterByID(int QuarterID) {
        // Matches the quarter's m_id in GetQuarters order, so quarters left out there are not
        // found. GetQuarter looks up the profile id in the dictionary instead.
        BaseQuarterLogic qb = GetQuarters().FirstOrDefault(x => x.m_id == QuarterID);
        return qb;
    }


    public BonusQuarterLogic[] GetBonusQuarters() {
        return GetQuarters().Where(q => q is BonusQuarterLogic).Cast<BonusQuarterLogic>().ToArray();
    }

    /// <summary>
    /// Replaces the quarter list, the lookup and the residential list, and resets the completed
    /// contracts. Zones are appended to the existing zone list.
    /// </summary>
    public void Initialize() {
        //Кварталы
        m_quarters = new List<BaseQuarterLogic>();
        m_QuartersLookup = new Dictionary<int, BaseQuarterLogic>();
        m_residentialQuarters = new List<ResidentialQuarterLogic>();
        foreach (QuarterProfile ql in Profile.m_Quarters) {
            QuarterItem qitem = PrefabData<ItemManager>.Instance.GetItem(ql.m_QuarterItemId) as QuarterItem;
            // An unknown item id is logged and skipped, so no quarter exists for that profile and
            // Restore later skips its saved data.
            if (qitem == null) {
                Debug.LogError("Cannot find QuarterItem with ID = " + ql.m_QuarterItemId);
                continue;
            }
            BaseQuarterLogic QB = null;
            // Industrial and Industrial2 share IndustrialQuarterLogic; any type not listed gets a
            // plain BaseQuarterLogic.
            switch(qitem.m_type) {
            case QuarterItem.QuarterType.Administartion:
                QB = new AdministrationQuarterLogic(this, ql);
                AdministartionQuarter = QB as AdministrationQuarterLogic;
                break;
            case QuarterItem.QuarterType.Trade:
                QB = new TradeQuarterLogic(this, ql);
                break;
            case QuarterItem.QuarterType.Residential:
                QB = new ResidentialQuarterLogic(this, ql);
                m_residentialQuarters.Add(QB as ResidentialQuarterLogic);
                break;
            case QuarterItem.QuarterType.Industrial:
            case QuarterItem.QuarterType.Industrial2:
                QB = new IndustrialQuarterLogic(this, ql);
                break;
            case QuarterItem.QuarterType.Storage:
                QB = new WarehouseQuarterLogic(this, ql);
                break;
           case QuarterItem.QuarterType.TransportTrain:
                QB = new TrainQuarterLogic(this, ql);
                break;
            case QuarterItem.QuarterType.TransportWater:
                QB = new WaterQuarterLogic(this, ql);
                break;
            case QuarterItem.QuarterType.TransportAir:
                QB = new AirQuarterLogic(this, ql);
                break;
            case QuarterItem.QuarterType.BonusQuarter:
                QB = new BonusQuarterLogic(this, ql);
                break;
            case QuarterItem.QuarterType.Lab:
                QB = new LabQuarterLogic(this, ql);
               break;
            case QuarterItem.QuarterType.Science:
               QB = new ScienceQuarterLogic(this, ql);
               break;

            default:
                QB = new BaseQuarterLogic(this, ql);
                break;
            }
            m_quarters.Add(QB);
            m_QuartersLookup[ql.m_Id] = QB;
             
            // Only in play mode, so in the editor quarters exist but their state, building and
            // upgrading events are not re-raised by this screen.
            if (Application.isPlaying) {
                QB.OnStateChanged +=  OnQuarterStateChanged;
                QB.OnFinishBuilding +=  OnQuarterFinishBuilding;
                QB.OnFinishUpgrading +=  OnQuarterFinishUpgrading;
            }
        }

        //зоны
        foreach (BuildingZoneProfile zp in Profile.m_BuildingZones) {
            BuildingZoneLogic zl = new BuildingZoneLogic(this, zp);
            m_buildingZones.Add(zl);
        }

        m_completedContracts = new List<Contract>();

        // Contract tracking and the new-quarter window both depend on these subscriptions, so
        // neither happens outside play mode.
        if (Application.isPlaying) {
            ContractManager.Instance.OnContractRegister += RegisterContract;

            foreach (var zone in m_buildingZones) {
                zone.OnZoneOpened += OnZoneOpened;
            }
        }
    }

    public bool HasBuildingQuarters() {
        return m_quarters.Any(q => (q.State == QuarterState.Building || q.State == QuarterState.Upgrading));
    }

    //контракты, завершенные
    private void SortCompletedContractsList(InventorySlot slot, int amount) {
        // With fewer than two entries the order cannot change, so no change event is raised.
        if (m_completedContracts.Count < 2) return;

        var cashContracts = m_completedContracts.Where(c => (c.ItemData.m_rewardMoneyGame > 0) && (c.ItemData.m_rewardItems.Length == 0)).ToList();
        var itemsContracts = m_completedContracts.Where(c => !c.ItemData.m_rewardItems.Any(i => InventoryManager.PossibleInventoryOverload(i.m_ItemId))).ToList();

        foreach (var c in itemsContracts) {
            m_completedContracts.Remove(c);
            m_completedContracts.Add(c);
        }

        foreach (var cc in cashContracts) {
            m_completedContracts.Remove(cc);
            m_completedContracts.Add(cc);
        }

        if (OnCompletedContractsChanged != null) 
            OnCompletedContractsChanged();
    }

    //контракты, завершенные
    private void RegisterContract(ContractManager manager, Contract contract) {
        // A contract belongs to this screen in two ways. Either a Working quarter's m_id equals
        // the contract Id, or it is an AirContract for this city item. Or its route joins two
        // cities and this screen's CityLogic is at one end.
        RouteLogic route = RouteManager.Instance.GetRoute(contract.Id);


        if (contract != null) {
            if (m_quarters.Any(q => q.State == QuarterState.Working && q.m_id == contract.Id) || (contract is AirContract && contract.ContractData.m_CityItemId == this.m_item.m_itemId))
            {
                // A contract already waiting to complete or close is listed now; any other
                // contract is listed later, when one of its completion events fires.
                if (contract.State == ContractState.WaitingForComplete || contract.State == ContractState.WaitingForClose)
                    PushToCompletedContractsList(contract);
                else {
                    contract.OnExecutionComplete += (contr) => { PushToCompletedContractsList(contr); };
                    contract.OnRapidExecutionComplete += (contr) => { PushToCompletedContractsList(contr); };
                }
                    
            }

            if (route != null && route.HeadNode is CityLogic && route.TailNode is CityLogic) {
                if (route.HeadNode == this.CityLogic || route.TailNode == this.CityLogic) {
                    if (contract.State == ContractState.WaitingForComplete || contract.State == ContractState.WaitingForClose)
                        PushToCompletedContractsList(contract);
                    else
                        contract.OnComplete += (contr) => { PushToCompletedContractsList(contr); };
                }
            }

        }

    }

    /// <summary>
    /// Ignores contracts not in WaitingForComplete or WaitingForClose, so an event handler that
    /// fires in another state adds nothing. OnClose is subscribed so a closed contract takes itself
    /// off the list through PopFromCompletedContractsList.
    /// </summary>
    public void PushToCompletedContractsList(Contract completedContract) {
        if (completedContract == null) return;
        if (completedContract.State != ContractState.WaitingForComplete && completedContract.State != ContractState.WaitingForClose) return;


        // Only the first fixed reward item is checked for possible inventory overload.
        bool hasBadFixedReward = completedContract.GetFixedReward().m_Items.Count() > 0 && InventoryManager.PossibleInventoryOverload(completedContract.GetFixedReward().m_Items.First().m_ItemId);
        if (hasBadFixedReward)
            m_completedContracts.Insert(0, completedContract);
        else
            m_completedContracts.Add(completedContract);
        // Subscribes only when the count reaches exactly 2, and PopFromCompletedContractsList
        // unsubscribes when it drops to 1. Example: going 1→2 subscribes, 2→3 does not subscribe
        // again, and 2→1 unsubscribes, so the sort runs only while there is something to order.
        if (m_completedContracts.Count == 2) {
            InventoryManager.Instance.OnItemAdd += SortCompletedContractsList;
            InventoryManager.Instance.OnItemRemove += SortCompletedContractsList;
        }

        completedContract.OnClose += PopFromCompletedContractsList;
        if (OnCompletedContractsChanged != null) 
            OnCompletedContractsChanged();
    }

    public void PopFromCompletedContractsList(Contract completedContract) {
        if (completedContract == null) return;
        if (m_completedContracts.Count == 0) return;

        // Removing a contract that is not in the list changes nothing, but the change event below
        // is still raised.
        m_completedContracts.Remove(completedContract);
        if (m_completedContracts.Count == 1) {
            InventoryManager.Instance.OnItemAdd -= SortCompletedContractsList;
            InventoryManager.Instance.OnItemRemove -= SortCompletedContractsList;
        }

        if (OnCompletedContractsChanged != null) 
            OnCompletedContractsChanged();
    }

    /// <summary>
    /// These three handlers re-raise a quarter's events with this screen as the first argument, so
    /// listeners can subscribe once per screen instead of once per quarter.
    /// </summary>
    private void OnQuarterStateChanged(BaseQuarterLogic quarter, QuarterState prevState, QuarterState nextState) {
        if (OnCityQuarterStateChanged != null)
            OnCityQuarterStateChanged(this, quarter, prevState, nextState);
    }

    private void OnQuarterFinishBuilding(BaseQuarterLogic quarter) {
        if (OnCityQuarterBuildingCompleted != null)
            OnCityQuarterBuildingCompleted(this, quarter);
    }

    private void OnQuarterFinishUpgrading(BaseQuarterLogic quarter) {
        if (OnCityQuarterUpgradingCompleted != null)
            OnCityQuarterUpgradingCompleted(this, quarter);
    }

    /// <summary>
    /// Looks up by quarter profile id; returns null when no quarter was created for that id.
    /// </summary>
    public BaseQuarterLogic GetQuarter(int quarterId) {
        BaseQuarterLogic Quart;
        if (m_QuartersLookup.TryGetValue(quarterId, out Quart)) {
            return Quart;
        }
        return null;
    }

    /// <summary>
    /// Works on the raw quarter list in profile order, so unlike GetQuarters it also returns
    /// quarters whose zone id matches no zone.
    /// </summary>
    public BaseQuarterLogic[] GetQuartersByItemId(IEnumerable<int> ItemsID) {
        return Quarters.Where(x => ItemsID.Contains(x.m_item.m_itemId)).ToArray();
    }

    public BaseQuarterLogic[] GetQuartersByItemId(int quarterItemId) {
        return Quarters.Where(x => x.m_item.m_itemId == quarterItemId).ToArray();
    }

    public BaseQuarterLogic[] GetQuartersByContractIds(int[] contractsIds) {
        // Returns each quarter whose item lists at least one of the given contract ids.
        return m_quarters.Where(q => q.m_item.m_contracts.Any(c => contractsIds.Any(cid => cid == c))).ToArray();
    }

    // получить зоны, для которых нужен левел-ап из-за требований одного из квартала, ожидающего строительства 
    public BuildingZoneLogic[] GetBuildingZonesLevelRequieredByQuarter(int quarterItemId) {
        var quarters = m_quarters.Where(q => q.State == QuarterState.WaitForBuilding && q.m_item.m_itemId == quarterItemId);
        return m_buildingZones.Where(bz => bz.State == BuildingZoneState.LevelRequiered && quarters.Any(q => q.m_zoneBuildingId == bz.m_itemId)).ToArray();
    }

    public BuildingZoneLogic[] GetBuildingZonesLevelRequieredByQuarter(IEnumerable<int> ItemsID) {
        var quarters = m_quarters.Where(q => q.State == QuarterState.WaitForBuilding && ItemsID.Contains(q.m_item.m_itemId));
        return m_buildingZones.Where(bz => bz.State == BuildingZoneState.LevelRequiered && quarters.Any(q => q.m_zoneBuildingId == bz.m_itemId)).ToArray();
    }

    // Получить подходящие пустующие зоны для добавления квартала
    public BuildingZoneLogic[] GetBuildingZonesByQuarter(int quarterItemId) {
        // Same match as above, but only zones that are in WaitForBuild and can take the quarter
        // now.
        var quarters = m_quarters.Where(q => q.State == QuarterState.WaitForBuilding && q.m_item.m_itemId == quarterItemId);
        return m_buildingZones.Where(bz => bz.State == BuildingZoneState.WaitForBuild && quarters.Any(q => q.m_zoneBuildingId == bz.m_itemId)).ToArray();
    }

    public BuildingZoneLogic[] GetBuildingZonesByQuarter(IEnumerable<int> ItemsID) {
        var quarters = m_quarters.Where(q => q.State == QuarterState.WaitForBuilding && ItemsID.Contains(q.m_item.m_itemId));
        return m_buildingZones.Where(bz => bz.State == BuildingZoneState.WaitForBuild && quarters.Any(q => q.m_zoneBuildingId == bz.m_itemId)).ToArray();
    }

    public BaseQuarterLogic[] GetQuartersByType(QuarterItem.QuarterType type) {
        return m_quarters.Where(q => q.m_item.m_type == type).ToArray();
    }

    /// <summary>
    /// Reverses StartBuildingQuarter: the quarter is destroyed, then its zone is set back to
    /// WaitForBuild and enabled. A quarter with zone id 0 skips both zone steps.
    /// </summary>
    public void DestroyQuarter(BaseQuarterLogic quarter) {
        quarter.Destroy();
        SetBuildingZoneState(quarter.m_zoneBuildingId, BuildingZoneState.WaitForBuild);
        EnableBuildingZone(quarter.m_zoneBuildingId, true);

        CityScreenManager.Instance.DeactivateSelectionMode();

        if (OnDestroyQuarter != null) {
            OnDestroyQuarter(this, quarter);
        }
    }

    //Проверяет, можно ли построить здание
    public bool CheckStartBuildingQuarter(int quarterid, OptionalOut<GameError> failureReason = null) {
        BaseQuarterLogic questQuarter = GetQuarter(quarterid);
        if (questQuarter == null) {
            if (failureReason != null) {
                failureReason.Value = new GameError(GameErrorCode.InvalidObject);
            }
            return false;
        }

        var zone = BuildingZones.FirstOrDefault(arg => arg.m_itemId == questQuarter.m_zoneBuildingId);
        if (zone == null) {
            if (failureReason != null) {
                failureReason.Value = new GameError(GameErrorCode.InvalidObject);
            }
            return false;
        }

        if (questQuarter.State != QuarterState.WaitForBuilding) {
            if (failureReason != null)
                failureReason.Value = new GameError(GameErrorCode.InvalidState);
            return false;
        }

        if (zone.State != BuildingZoneState.WaitForBuild) {
            if (failureReason != null)
                failureReason.Value = new GameError(GameErrorCode.InvalidState);
            return false;
        }

        if (!questQuarter.Profile.m_AvailablForBuild) {
            if (failureReason != null)
                failureReason.Value = new GameError(GameErrorCode.CityQuartersNotAvailableForBuild);

            return false;
        }

        if (!questQuarter.m_item.CheckAvailability(failureReason))
            return false;
        if (!questQuarter.m_item.CheckUnlock(failureReason))
            return false;

        #region проверка на достижение конечного количества кварталов определённого типа
        var restriction = GetQuarterTypeRestrictions(questQuarter.m_item.m_type);
        // A restriction with m_Amount of 0 or less puts no limit on building here.
        if (restriction != null && restriction.m_Amount > 0) {
            // Counts quarters of this type in any state other than WaitForBuilding, so quarters
            // still being built count too. Example: m_Amount 2, with one Working and one Building,
            // gives 2 >= 2 and the build is refused.
            int existingQuarters = Quarters.Count(arg => arg.m_item.m_type == questQuarter.m_item.m_type && !(arg.State == QuarterState.WaitForBuilding));
            int allowed = restriction.m_Amount;
            if (existingQuarters >= allowed) {
                if (failureReason != null)
                    failureReason.Value = new QuartersLimitReachedError(questQuarter.CityScreenLogic.m_item.m_itemId, questQuarter.m_item.m_itemId, existingQuarters, allowed);
                return false;
            }
        }
        #endregion

        return true;
    }

    /// <summary>
    /// Runs the full check first, so a failure leaves the quarter and zone unchanged. On success
    /// the zone becomes Builded and disabled before listeners are told.
    /// </summary>
    public bool StartBuildingQuarter(int quarterid, OptionalOut<GameError> failureReason = null) {
        if (!CheckStartBuildingQuarter(quarterid, failureReason)) {
            return false;
        }

        BaseQuarterLogic quarter = GetQuarter(quarterid);
        quarter.StartBuilding();
        SetBuildingZoneState(quarter.m_zoneBuildingId, BuildingZoneState.Builded);
        EnableBuildingZone(quarter.m_zoneBuildingId, false);

        if (StartBuildingQuarterEvent != null) {
            StartBuildingQuarterEvent.Invoke(this, quarter);
        }

        return true;
    }

    /// <summary>
    /// Zone id 0 means the quarter has no zone and is ignored without a warning; an id not in the
    /// list is logged.
    /// </summary>
    private void SetBuildingZoneState(int buildingZoneId, BuildingZoneState state) {
        if (buildingZoneId == 0)
            return;

        BuildingZoneLogic BZL = m_buildingZones.FirstOrDefault(b => b.m_itemId == buildingZoneId);
        if (BZL == null) {
            Debug.LogWarning("Building Zone not found id="+ buildingZoneId);
            return;
        }
        BZL.State = state;
    }

    public void EnableBuildingZone(int buildingZoneId, bool enable) {
        if (buildingZoneId == 0)
            return;

        BuildingZoneLogic BZL = m_buildingZones.FirstOrDefault(b => b.m_itemId == buildingZoneId);
        if (BZL == null) {
            Debug.LogWarning("Building Zone not found id="+ buildingZoneId);
            return;
        }
        // The flag is stored inverted, so enable = true clears m_isDisabled.
        BZL.m_isDisabled = !enable;
    }

    public void Tick(float deltaTime) {
        // The count is read once, so quarters added to the list during a tick are not ticked until
        // the next frame.
        for (int i = 0, count = m_quarters.Count; i < count; i++) {
            m_quarters[i].Tick(deltaTime);
        }
    }

    /// <summary>
    /// Quarters still in WaitForBuilding are not saved; after Restore they keep the state
    /// Initialize gave them. Dictionary.Add throws if gameData already holds either key.
    /// </summary>
    public void Store(Dictionary<string, object> gameData) {
        //Кварталы
        var quarterList = new List<object>();
        foreach(BaseQuarterLogic quarter in m_quarters) {
            if (quarter.State == QuarterState.WaitForBuilding)
                continue;
            var quarterData = new Dictionary<string, object>();
            quarter.Store(quarterData);
            quarterList.Add(quarterData);
        }


        gameData.Add("quarterList", quarterList);
        gameData.Add("cityReputation", _currentReputation);
    }

    /// <summary>
    /// Saved quarters are matched by "quarterId" against the profile-id lookup, and unknown ids are
    /// logged and skipped. Each restored quarter that is not waiting marks its zone Builded, and in
    /// play mode every zone then runs UpdateState on top of that. The method returns true whenever
    /// it completes.
    /// </summary>
    public bool Restore(Dictionary<string, object> gameData) {
        _currentReputation = gameData.GetInt("cityReputation", 0);



        List<object> quarterList = gameData.GetList("quarterList");
        foreach (object qobj in quarterList) {
            var quarterDataRaw = (Dictionary<string, object>)qobj;
            int quarterId = quarterDataRaw.GetInt("quarterId", 0);
            BaseQuarterLogic quarter = null;

            if (! m_QuartersLookup.TryGetValue(quarterId, out quarter) || quarter == null) {
                Debug.LogWarning("Cannot find quarterId({0}) in the list. Skipped.".Fmt(quarterId));
                continue;
            }

            quarter.Restore(quarterDataRaw);
            if (quarter.State != QuarterState.WaitForBuilding)
                SetBuildingZoneState(quarter.m_zoneBuildingId, BuildingZoneState.Builded);
        }

        if (Application.isPlaying) {
            foreach (var zone in m_buildingZones) {
                zone.UpdateState();
            }
        }

        return true;
    }

    /// <summary>
    /// Only a zone that opened into WaitForBuild queues the new-quarter window.
    /// </summary>
    private void OnZoneOpened(BuildingZoneLogic zone, BuildingZoneState state) {
        if (state == BuildingZoneState.WaitForBuild) {
            WindowsManager.Instance.EnqueueWindow("UINewQuarterWindow", new UINewQuarterWindow.ContextData { m_City = this });
        }
    }

    //проверка котекста на то, подходит ли он для строительства нового квартала
    public bool CheckQuarterForBuild(int quarterItemId) {
        if (m_quarters.All(q => q.m_item.m_itemId != quarterItemId))
            return false;

        // проверка типов созданных квартал, если квартал ограничен в количестве
        // должен быть доступен для добавления
        QuarterItem itemNeedChange = PrefabData<ItemManager>.Instance.GetItem(quarterItemId) as QuarterItem;
        QuarterRestrictionProfile QRPObj = Profile.m_QuarterRestrictions.FirstOrDefault(qr => qr.m_QuarterType == itemNeedChange.m_type);
        if (QRPObj == null)
            return true;

        int QuartersNeedChange = m_quarters.Where(q => q.m_item.m_type == QRPObj.m_QuarterType && !(q.State == QuarterState.WaitForBuilding)).Count();
        if (QuartersNeedChange < QRPObj.m_Amount)
            return true;

        return false;

    }

    //получить инфо о профиле ограничений, если не найден возвращает null
    public QuarterRestrictionProfile GetQuarterTypeRestrictions(QuarterItem.QuarterType quarterType) {
        if (Profile != null && Profile.m_QuarterRestrictions != null) {
            foreach (QuarterRestrictionProfile profile in Profile.m_QuarterRestrictions) {
                if (profile.m_QuarterType == quarterType)
                    return profile;
            }
        }

        return null;
    }

    /// <summary>
    /// Добавить репутации городу
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    public bool AddReputation(int amount) {
        if (OnAddReputation != null) {
            OnAddReputation(this, amount);
        }

        _currentReputation = Mathf.Clamp(_currentReputation + amount, 0, m_maxReputationForCurrentLevel);

        if (OnUpdateCityReputation != null) {
            OnUpdateCityReputation(this);
        }
        return true;
    }

    // Обработка увеличения уровня города
    public void LevelUp() {
        _currentReputation = 0;
        if (OnUpdateCityReputation != null) {
            OnUpdateCityReputation(this);
        }
        if (OnUpdateCityLevel != null) {
            OnUpdateCityLevel(this, m_level);
        }
    }

    // Купить повышение уровня
    public bool BuyReputation() {
        Pay pay = new Pay();
        pay.m_GameMoney = m_reputationLevel.m_priceMoneyGame;
        pay.m_RealMoney = m_reputationLevel.m_priceMoneyReal;

        if (Tools.CheckWithdraw(pay)) {
            int moneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;
            Tools.Withdraw(pay, GameTransactionContextType.reputation, CityItemId);
            StatisticsManager.Instance.ReportReputationPurchase(CityItemId, pay, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyReal));
            _currentReputation = m_reputationLevel.m_reputation;
            if (OnUpdateCityReputation != null) {
                OnUpdateCityReputation(this);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Linear search by zone item id; returns null when none matches.
    /// </summary>
    public BuildingZoneLogic GetBuildingZoneByItemId(int zoneItemId) {
        for (int i = 0; i < m_buildingZones.Count; i++) {
            if (m_buildingZones[i].m_itemId == zoneItemId) {
                return m_buildingZones[i];
            }
        }

        return null;
    }

    //получить максимально допустимое значение конкретного типа квартала
    public int GetMaxQuartersCountForType(QuarterItem.QuarterType quarterType) {
        var restrictions = GetQuarterTypeRestrictions(quarterType);
        if (restrictions != null)
            return restrictions.m_Amount;

        return 0;
    }
    #endregion
}
