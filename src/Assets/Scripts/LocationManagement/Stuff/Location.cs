/*
 * Runs one location through a cycle of states. Start moves it from Idle to Working. Tick,
 * InstantVictory or InstantDefeat end the run with victory or defeat, and Close turns that result
 * into counters and moves back to Idle. The constructor picks a LocationOpponent and a
 * LocationVictoryCondition from the item's condition type, and Tick advances both together.
 * Victories counted on Close move through the level parameters in ascending m_Level order.
 * RefreshCurrentLevelParameters pushes the current entry into the opponent and the condition. For
 * the current event location it warns about contracts that outlast the run and pays out part of
 * their rewards when the run ends, and Store/Restore round-trip everything through a string-keyed
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Drameren;

public class Location
{
    /// <summary>
    /// Keys shared by Store and Restore. Renaming one makes Restore fall back to its default for
    /// data saved under the old name.
    /// </summary>
    private const string KEY_STATE = "state";
    private const string KEY_CURRENT_LEVEL_VICTORY_COUNT = "current_level_victory_count";
    private const string KEY_CURRENT_LEVEL_INDEX = "current_level_index";
    private const string KEY_OPPONENT = "opponent";
    private const string KEY_VICTORY_CONDITION = "victory_condition";
    private const string KEY_ELAPSED_TIME = "elapsed";
    private const string KEY_LIFE_TIME = "duration";
    private const string KEY_START_TS = "start_ts";
    private const string KEY_FINISH_TS = "finish_ts";
    private const string KEY_TOTAL_VICTORY_COUNT = "victory_count";
    private const string KEY_TOTAL_DEFEAT_COUNT = "defeat_count";
    private const string KEY_EVENT_VICTORY_COUNT = "event_victory_count";
    private const string KEY_EVENT_DEFEAT_COUNT = "event_defeat_count";
    private const string KEY_LAST_START_TIMESTAMP = "last_start_ts";

    private const string KEY_EVENT_ID = "event_id";
    private const string KEY_EVENT_ITEMS_COUNTER = "event_items_counter";
    private const string KEY_EVENT_COMPLETE_ITEMS = "event_complete_items";
    private const string KEY_EVENT_REWARD_FOR_STARTED_CONTRACTS = "event_reward_for_started_contracts";
    private const string KEY_EVENT_HAVE_EXPIRED_CONTRACTS = "event_have_expired_contracts";

    /// <summary>
    /// DEFAULT_ITEM_ID turns off the event contract tracking below, and LocationPendingPay.Restore
    /// uses it as its fallback location id.
    /// </summary>
    public static int DEFAULT_ITEM_ID = 2607;
    public static int CHRISTMAS_ITEM_ID = 2588;
    public static int AIR_EVENT_ITEM_ID = 3103;
    public static int COFFEE_EVENT_ITEM_ID = 3956;

    /// <summary>
    /// Item paid by GetLevelUpReward, in the amount given by the current level's m_GloryReward.
    /// </summary>
    private static int GLORY_ITEM_ID = 2597;

    public LocationItem Item
    { get; set; }

    public LocationState State
    { get; private set; }

    public int TotalVictoryCount
    { get; private set; }

    public int TotalDefeatCount
    { get; private set; }

    public int CurrentLevelVictoryCount
    { get; private set; }

    public LocationOpponent Opponent
    { get; private set; }

    public LocationVictoryCondition VictoryCondition
    { get; private set; }

    public float ElapsedTime
    { get; private set; }

    /// <summary>
    /// Run length set by Start, in the same units as the deltaTime passed to Tick. A value of 0
    /// means no time limit, so Tick ends the run only through VictoryCondition.CheckCompletion.
    /// </summary>
    public float LifeTime
    { get; set; }

    public long StartTimestamp
    { get; private set; }

    public long FinishTimestamp
    { get; private set; }

    public List<LocationLevelParameters> LevelParameters
    { get; private set; }

    public LocationLevelParameters CurrentLevelParameters
    { get; private set; }

    public int CurrentLevelParametersIndex
    { get; private set; }

    public long LastStartTimestamp
    { get; private set; }

    public int EventId
    { get; private set; }

    public int EventVictoryCount
    { get; private set; }

    public int EventDefeatCount
    { get; private set; }

    public LocationEventItemsCounter EventItemsCounter
    { get; private set; }

    /// <summary>
    /// True only between the end of a run and Close. Close is what returns the state to Idle.
    /// </summary>
    public bool Completed
    { get { return (State == LocationState.CompletedWithVictory) || (State == LocationState.CompletedWithDefeat); } }

    /// <summary>
    /// Starts Idle, with the item's availability window as the start and finish timestamps. The
    /// condition type picks the condition class and the opponent's curve cap. Any unknown type gets
    /// a stub condition, so Opponent and VictoryCondition are never null after construction.
    /// </summary>
    public Location(LocationItem item, InventorySlot resourceSlot)
    {
        Item = item;
        State = LocationState.Idle;
        TotalVictoryCount = 0;
        TotalDefeatCount = 0;
        CurrentLevelVictoryCount = 0;
        ElapsedTime = 0.0f;
        LifeTime = 0.0f;
        StartTimestamp = item.m_AvailabilityBeginTimestamp;
        FinishTimestamp = item.m_AvailabilityEndTimestamp;
        LastStartTimestamp = 0;
        EventId = 0;
        EventVictoryCount = 0;
        EventDefeatCount = 0;
        EventItemsCounter = new LocationEventItemsCounter();
        m_ResourceSlot = resourceSlot;
        if (Item.m_ConditionType == LocationVictoryConditionType.ResourceAmountGreaterThanOpponent) {
            Opponent = new LocationOpponent();
            // The opponent's curve stops growing at the condition duration, the same duration the
            // condition itself receives.
            Opponent.MaxCurveTime = Item.m_ConditionDuration;
            VictoryCondition = new LocationVictoryConditionResourceAmountGreater(
                    Item.m_ConditionResourceItemId, resourceSlot, Opponent, Item.m_ConditionDuration
                );
        } else if (Item.m_ConditionType == LocationVictoryConditionType.ResourceAmountFasterThanOpponent) {
            Opponent = new LocationOpponent();
            // Without a cap, the opponent's amount keeps rising for as long as the run is ticked.
            Opponent.MaxCurveTime = float.MaxValue;
            VictoryCondition = new LocationVictoryConditionResourceAmountFaster(
                    Item.m_ConditionResourceItemId, Item.m_ConditionResourceAmount, resourceSlot, Opponent
                );
        } else if (Item.m_ConditionType == LocationVictoryConditionType.GetItems) {
            Opponent = new LocationOpponent();
            Opponent.MaxCurveTime = 1.0f;
            VictoryCondition = new LocationVictoryConditionGetItem(
                    Item.m_ConditionResourceItemId, Item.m_ConditionResourceAmount, resourceSlot, false
                );
            // Contract warnings are only hooked up for an event location that is also the game's
            // current location and isn't DEFAULT_ITEM_ID.
            if (Item.m_LocationType == LocationType.Event && 
                Item.m_itemId != DEFAULT_ITEM_ID && 
                GameManager.LocationItemId == Item.m_itemId) {
                ContractManager.Instance.OnContractExecuted += OnContractExecuted;
            }
        } else if (Item.m_ConditionType == LocationVictoryConditionType.ReachItemAmount) {
            Opponent = new LocationOpponent();
            Opponent.MaxCurveTime = 1.0f;
            VictoryCondition = new LocationVictoryConditionReachItemAmount(
                Item.m_ConditionResourceItemId, Item.m_ConditionResourceAmount, resourceSlot
                );
            if (Item.m_LocationType == LocationType.Event && 
                Item.m_itemId != DEFAULT_ITEM_ID &&
                GameManager.LocationItemId == Item.m_itemId) {
                ContractManager.Instance.OnContractExecuted += OnContractExecuted;
            }
        } else {
            Opponent = new LocationOpponent();
            Opponent.MaxCurveTime = 1.0f;
            VictoryCondition = new LocationVictoryConditionStub();
        }
        // The item's list is copied before sorting. The comparator orders by m_Level ascending, so
        // levels 3, 1, 2 become 1, 2, 3 and index 0 is the lowest level.
        LevelParameters = new List<LocationLevelParameters>(Item.m_LevelParameters);
        LevelParameters.Sort((LocationLevelParameters a, LocationLevelParameters b) => {
            return a.m_Level - b.m_Level;
        });
        CurrentLevelParametersIndex = 0;
        // Must run after VictoryCondition exists, because it assigns the condition's
        // LevelParameters.
        RefreshCurrentLevelParameters();
    }

    void OnContractExecuted (ContractManager arg1, Contract contract)
    {
        // Example: LifeTime 3600 and ElapsedTime 3000 leave 600, so a contract with RemainingTime
        // 900 triggers the warning when its fixed reward contains the resource slot's item.
        if (contract.RemainingTime > (LifeTime - ElapsedTime) && CheckContract(contract, m_ResourceSlot.ItemId))
        {
            OpenContractSpeedUpWindow(contract);
        }
    }

    /// <summary>
    /// Uses the same test as OnContractExecuted, but over all current contracts. It opens at most
    /// one window, for the first match, and stops there.
    /// </summary>
    public void CheckAllContracts()
    {
        if (m_ResourceSlot == null)
            return;

        foreach (var contract in ContractManager.Instance.Contracts)
        {
            if (contract.RemainingTime > (LifeTime - ElapsedTime) && CheckContract(contract, m_ResourceSlot.ItemId))
            {
                OpenContractSpeedUpWindow(contract);
                return;
            }
        }
    }

    /// <summary>
    /// Builds a one-button info window. The button leads to a speed-up window for the contract.
    /// </summary>
    void OpenContractSpeedUpWindow(Contract contract)
    {
        UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
        UIInfoWindowExButton.ButtonData buttonData = new UIInfoWindowExButton.ButtonData();
        
        contextData.m_Message = LocMan.GetStrFormat("event_warning", "", LocMan.GetStr(Item.m_itemNameKey), LocMan.GetStr(contract.ItemData.m_itemNameKey));
        buttonData.m_ButtonText = LocMan.GetStr("speedup_button_simple");

        if (contract.ContractData.m_MapQuarterId > 0)
        {
            MapQuarterLogic mapQuarter = MapQuartersManager.Instance.GetMapQuarter(contract.ContractData.m_MapQuarterId);
            if (mapQuarter != null)
            {
                // A map quarter with exactly one contract opens the transport variant of the
                // window. Otherwise, and when the contract has no quarter, the contract window
                // opens. If a quarter id is set but the quarter isn't found, no action is assigned
                // here.
                if (mapQuarter.ItemData.m_contracts.Length == 1)
                    buttonData.m_ButtonAction = (() => { WindowsManager.Instance.OpenWindow("UIRapidCollectionTransportWindow", contract, true, false); });
                else
                    buttonData.m_ButtonAction = (() => { WindowsManager.Instance.OpenWindow("UIRapidContractWindow", contract, true, false); });
            }
        }
        else
        {
            buttonData.m_ButtonAction = (() => { WindowsManager.Instance.OpenWindow("UIRapidContractWindow", contract, true, false); });
        }

        
        contextData.m_Buttons.Add(buttonData);

        WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, false, false);
    }

    public bool Restore(Dictionary<string, object> data)
    {
        // Each read falls back to the value already held, so a missing key leaves the
        // constructor's value in place.
        State = (LocationState)data.GetInt(KEY_STATE, (int)State);
        TotalVictoryCount = data.GetInt(KEY_TOTAL_VICTORY_COUNT, TotalVictoryCount);
        TotalDefeatCount = data.GetInt(KEY_TOTAL_DEFEAT_COUNT, TotalDefeatCount);
        CurrentLevelVictoryCount = data.GetInt(KEY_CURRENT_LEVEL_VICTORY_COUNT, CurrentLevelVictoryCount);
        CurrentLevelParametersIndex = data.GetInt(KEY_CURRENT_LEVEL_INDEX, CurrentLevelParametersIndex);
        Opponent.Restore(data.GetData(KEY_OPPONENT));
        VictoryCondition.Restore(data.GetData(KEY_VICTORY_CONDITION));
        ElapsedTime = data.GetFloat(KEY_ELAPSED_TIME, ElapsedTime);
        LifeTime = data.GetFloat(KEY_LIFE_TIME, LifeTime);
        StartTimestamp = data.GetLong(KEY_START_TS, StartTimestamp);
        FinishTimestamp = data.GetLong(KEY_FINISH_TS, FinishTimestamp);
        LastStartTimestamp = data.GetLong(KEY_LAST_START_TIMESTAMP, LastStartTimestamp);
        // Unlike the other counters, EventId falls back to 0 rather than the current value.
        EventId = data.GetInt(KEY_EVENT_ID, 0);
        EventVictoryCount = data.GetInt(KEY_EVENT_VICTORY_COUNT, EventVictoryCount);
        EventDefeatCount = data.GetInt(KEY_EVENT_DEFEAT_COUNT, EventDefeatCount);
        EventItemsCounter.Restore(data.GetData(KEY_EVENT_ITEMS_COUNTER));

        m_RewardForStartedContracts.Restore(data.GetData(KEY_EVENT_REWARD_FOR_STARTED_CONTRACTS));
        m_ExpiredContractId = data.GetInt(KEY_EVENT_HAVE_EXPIRED_CONTRACTS, 0);

        // The index was just restored, so the level entry and opponent settings must be
        // re-derived. This also draws new random curve controls.
        RefreshCurrentLevelParameters();
        // Active isn't saved, so a run that was Working is reactivated here.
        if (State == LocationState.Working) {
            VictoryCondition.Activate();
        }
        return true;
    }

    public Dictionary<string, object> Store()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[KEY_STATE] = (int)State;
        data[KEY_TOTAL_VICTORY_COUNT] = TotalVictoryCount;
        data[KEY_TOTAL_DEFEAT_COUNT] = TotalDefeatCount;
        data[KEY_CURRENT_LEVEL_VICTORY_COUNT] = CurrentLevelVictoryCount;
        data[KEY_CURRENT_LEVEL_INDEX] = CurrentLevelParametersIndex;
        data[KEY_OPPONENT] = Opponent.Store();
        data[KEY_VICTORY_CONDITION] = VictoryCondition.Store();
        data[KEY_ELAPSED_TIME] = ElapsedTime;
        data[KEY_LIFE_TIME] = LifeTime;
        data[KEY_START_TS] = StartTimestamp;
        data[KEY_FINISH_TS] = FinishTimestamp;
        data[KEY_LAST_START_TIMESTAMP] = LastStartTimestamp;
        data[KEY_EVENT_ID] = EventId;
        data[KEY_EVENT_VICTORY_COUNT] = EventVictoryCount;
        data[KEY_EVENT_DEFEAT_COUNT] = EventDefeatCount;
        data[KEY_EVENT_ITEMS_COUNTER] = EventItemsCounter.Store();

        // Recomputes the started-contract reward and the expired-contract id from the live
        // contracts, so the saved values reflect the moment of saving.
        UpdateCompletedItems();

        data[KEY_EVENT_REWARD_FOR_STARTED_CONTRACTS] = m_RewardForStartedContracts.Store();
        data[KEY_EVENT_HAVE_EXPIRED_CONTRACTS] = m_ExpiredContractId;

        return data;
    }

    /// <summary>
    /// Does nothing except for the current event location with a positive LifeTime, and never for
    /// DEFAULT_ITEM_ID. Contracts that are waiting to close or complete, or that will finish within
    /// the remaining run time, have their fixed rewards summed. Among the rest, the first one whose
    /// reward includes the resource slot's item sets m_ExpiredContractId, which is only recorded
    /// for resource conditions.
    /// </summary>
    void UpdateCompletedItems()
    {
        if (Item.m_itemId == DEFAULT_ITEM_ID)
            return;

        if (GameManager.LocationItemId == Item.m_itemId && LifeTime > 0.0f && Item.m_LocationType == LocationType.Event)
        {
            m_RewardForStartedContracts = new Pay();
            m_ExpiredContractId = 0;
            foreach (var contract in ContractManager.Instance.Contracts)
            {
                if ((contract.State == ContractState.WaitingForClose) || (contract.State == ContractState.WaitingForComplete))
                {
                    m_RewardForStartedContracts = Pay.Add(m_RewardForStartedContracts, contract.GetFixedReward());
                } 
                else if (contract.RemainingTime <= (LifeTime - ElapsedTime))
                {
                    m_RewardForStartedContracts = Pay.Add(m_RewardForStartedContracts, contract.GetFixedReward());
                }
                else if (m_ExpiredContractId == 0 && VictoryCondition != null && VictoryCondition is LocationVictoryConditionResource && m_ResourceSlot != null)
                {
                    if (CheckContract(contract, m_ResourceSlot.ItemId))
                        m_ExpiredContractId = contract.ItemData.m_itemId;
                }
            }
        }
    }

    /// <summary>
    /// True when the contract's fixed reward lists an item with the given id. A null contract, or a
    /// reward with no items, gives false.
    /// </summary>
    bool CheckContract(Contract contract, int itemId)
    {
        bool result = false;
        if (contract != null)
        {
            Pay pay = contract.GetFixedReward();
            if (pay.m_Items != null && pay.m_Items.Count() > 0)
            {
                if (pay.m_Items.Any(x => x.m_ItemId == itemId))
                    result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// A start later than the finish is pulled down to the finish. The event is treated as changed
    /// only when the new window lies wholly after or before the old one, and only for non-zero
    /// timestamps. Example: the old window is 100 to 200 and the new one is 300 to 400; 300 &gt;
    /// 200, so OnEventChanged runs.
    /// </summary>
    public void AlterActivityTimeInterval(long newStartTimestamp, long newFinishTimestamp)
    {
        if (newStartTimestamp > newFinishTimestamp)
        {
            newStartTimestamp = newFinishTimestamp;
        }

        bool changeEvent = false;

        if (newStartTimestamp > 0 && FinishTimestamp > 0 && newStartTimestamp > FinishTimestamp)
        {
            changeEvent = true;
        }

        if (newFinishTimestamp > 0 && StartTimestamp > 0 && newFinishTimestamp < StartTimestamp)
        {
            changeEvent = true;
        }

        StartTimestamp = newStartTimestamp;
        FinishTimestamp = newFinishTimestamp;

        if (changeEvent)
        {
            OnEventChanged();
        }
    }

    public void OnEventChanged()
    {
        Debug.LogWarning ("Location::OnEventChanged");
        // EventId wraps within 0 to 65535, so 65535 becomes 0.
        EventId = (EventId + 1) % 65536;
        EventVictoryCount = 0;
        EventDefeatCount = 0;
        EventItemsCounter.Reset();
    }

    /// <summary>
    /// Has an effect only from Idle. A call while Working or Completed is ignored.
    /// </summary>
    public void Start(float duration, long timestamp)
    {
        if (State == LocationState.Idle)
        {
            State = LocationState.Working;
            ElapsedTime = 0.0f;
            LifeTime = duration;
            LastStartTimestamp = timestamp;
            Opponent.Reset();
            // VictoryCondition.Reset acts only while inactive, so it has to come before Activate.
            VictoryCondition.Reset();
            VictoryCondition.Activate();
        }
    }

    public void InstantDefeat()
    {
        if (State == LocationState.Working)
        {
            State = LocationState.CompletedWithDefeat;
            VictoryCondition.Deactivate();
        }
    }

    public void InstantVictory()
    {
        if (State == LocationState.Working)
        {
            State = LocationState.CompletedWithVictory;
            VictoryCondition.Deactivate();
        }
    }

    /// <summary>
    /// Victory raises the total and event counters and, while the index is inside the list, the
    /// per-level count. When that count reaches the level's m_TransitionVictoryCount, the index
    /// moves on and the count resets. Example: with a transition count of 3, the third victory
    /// advances the index. Past the last entry the count no longer grows, so the index stays put
    /// for a positive transition count.
    /// </summary>
    public void Close()
    {
        if (State == LocationState.CompletedWithVictory)
        {
            ++TotalVictoryCount;
            ++EventVictoryCount;
            if (CurrentLevelParametersIndex < LevelParameters.Count)
            {
                ++CurrentLevelVictoryCount;
            }
            if (CurrentLevelVictoryCount >= CurrentLevelParameters.m_TransitionVictoryCount)
            {
                ++CurrentLevelParametersIndex;
                CurrentLevelVictoryCount = 0;
            }
            RefreshCurrentLevelParameters();
            State = LocationState.Idle;
        }
        else if (State == LocationState.CompletedWithDefeat)
        {
            ++TotalDefeatCount;
            ++EventDefeatCount;
            State = LocationState.Idle;
        }
    }

    /// <summary>
    /// CheckContractInTick runs at most once per instance. It counts Tick calls, and
    /// m_ContractsChecked stops further checks.
    /// </summary>
    bool m_ContractsChecked;
    int m_ContractsCheckedCount;

    /// <summary>
    /// The check runs on the third call and is skipped on the first two. It scans contracts only
    /// for the current, non-default location with a resource condition.
    /// </summary>
    void CheckContractInTick()
    {
        m_ContractsCheckedCount++;

        if (m_ContractsCheckedCount < 3)
            return;

        m_ContractsChecked = true;

        if (GameManager.LocationItemId != DEFAULT_ITEM_ID && GameManager.LocationItemId == Item.m_itemId  && VictoryCondition != null && VictoryCondition is LocationVictoryConditionResource)
            CheckAllContracts();
    }

    /// <summary>
    /// Only a Working location advances time. The run finishes on timeout (LifeTime &gt; 0 and
    /// elapsed reached) or when the condition reports completion. The contract check below runs in
    /// every state.
    /// </summary>
    public void Tick(float deltaTime)
    {
        if (State == LocationState.Working)
        {
            ElapsedTime += deltaTime;
            Opponent.Tick(deltaTime);
            VictoryCondition.Tick(deltaTime);
            bool finished;
            if ((LifeTime > 0.0f) && (ElapsedTime >= LifeTime))
            {
                finished = true;
            }
            else
            {
                finished = VictoryCondition.CheckCompletion();
            }
            if (finished)
            {
                // For event locations, the condition receives the started-contract reward before
                // the result is read, so that reward can count toward the outcome.
                if (Item.m_LocationType == LocationType.Event)
                {
                    UpdateCompletedItems();
                    VictoryCondition.FinaleUpdateAmount(m_RewardForStartedContracts);
                }

                LocationVictoryCompletionResult result = VictoryCondition.GetCompletionResult();
                if (result == LocationVictoryCompletionResult.Victory)
                {
                    State = LocationState.CompletedWithVictory;
                }
                else
                {
                    State = LocationState.CompletedWithDefeat;
                }
                // Runs for both victory and defeat.
                DepositRewardForStartedContracts();
                VictoryCondition.Deactivate();
            }
        }

        if (!m_ContractsChecked)
        {
            CheckContractInTick();
        }
    }

    /// <summary>
    /// Money and experience are copied as they are. Items are kept only when they are Transport,
    /// Wagon or Shared; unknown item ids and all other items are dropped. The sum is deposited
    /// under this location's id.
    /// </summary>
    void DepositRewardForStartedContracts()
    {
        Pay pay = new Pay();
        pay.m_RealMoney = m_RewardForStartedContracts.m_RealMoney;
        pay.m_GameMoney = m_RewardForStartedContracts.m_GameMoney;
        pay.m_Experience = m_RewardForStartedContracts.m_Experience;
        List<ItemPrice> items = new List<ItemPrice>();
        if (m_RewardForStartedContracts.m_Items != null)
        {
            foreach (var i in m_RewardForStartedContracts.m_Items)
            {
                BaseItem bi = PrefabData<ItemManager>.Instance.GetItem(i.m_ItemId);
                if (bi != null)
                {
                    if (bi.Type == BaseItem.ItemType.Transport || bi.Type == BaseItem.ItemType.Wagon || bi.Shared)
                    {
                        items.Add(i);
                    }
                }
            }
        }
        pay.m_Items = items;
        pay.Deposit(GameTransactionContextType.location, Item.m_itemId, true, 0);
    }

    public Pay GetStartPrice()
    {
        return Item.GetPrice();
    }

    public Pay GetVictoryReward()
    {
        // The reward tier is chosen by the condition's PlayerValue. If no tier matches, the result
        // is Pay.Empty.
        LocationLevelReward levelReward = CurrentLevelParameters.FindRewardForPlayerValue(VictoryCondition.PlayerValue);
        if (levelReward != null)
        {
            return new Pay() {
                m_GameMoney     = levelReward.m_SilverReward,
                m_RealMoney     = levelReward.m_GoldReward,
                m_Experience    = levelReward.m_ExpReward,
                m_Items         = levelReward.m_Items,
                m_CityReputations       = levelReward.m_Reputations,
            };
        }
        return Pay.Empty;
    }

    public Pay GetLevelUpReward ()
    {
        return new Pay(){m_Items=new ItemPrice[]{new ItemPrice(GLORY_ITEM_ID, CurrentLevelParameters.m_GloryReward)}};
    }

    public ItemPrice[] GetStarterResourcesPack()
    {
        return Item.m_StartItems;
    }

    /// <summary>
    /// Called at construction, on Restore and on every Close after a victory. Each call draws new
    /// random curve controls within the level's ranges.
    /// </summary>
    private void RefreshCurrentLevelParameters()
    {
        CurrentLevelParameters = GetLevelPrameters(CurrentLevelParametersIndex);
        Opponent.RefreshIntervalMin = CurrentLevelParameters.m_OpponentRefreshIntervalMin;
        Opponent.RefreshIntervalMax = CurrentLevelParameters.m_OpponentRefreshIntervalMax;
        // The floor of 1 keeps CurveControlTime non-zero, which LocationOpponent.ResourceAmount
        // divides by.
        Opponent.CurveControlAmount = Mathf.Max(1.0f, Random.Range(CurrentLevelParameters.m_OpponentCurveAmountMin, CurrentLevelParameters.m_OpponentCurveAmountMax));
        Opponent.CurveControlTime = Mathf.Max(1.0f, Random.Range(CurrentLevelParameters.m_OpponentCurveTimeMin, CurrentLevelParameters.m_OpponentCurveTimeMax));
        VictoryCondition.LevelParameters = CurrentLevelParameters;
    }

    /// <summary>
    /// Indexes past the end are clamped to the last entry. Example: with 3 entries, index 5 gives
    /// entry 2. An empty list or a null entry gives LocationLevelParameters.Default.
    /// </summary>
    public LocationLevelParameters GetLevelPrameters(int levelParametersIndex)
    {
        LocationLevelParameters parameters = null;
        if (LevelParameters.Count > 0)
        {
            parameters = LevelParameters[Mathf.Min(levelParametersIndex, LevelParameters.Count - 1)];
        }
        return parameters ?? LocationLevelParameters.Default;
    }

    public override string ToString()
    {
        return string.Format("[Location: Item={0}, State={1}, TotalVictoryCount={2}, TotalDefeatCount={3}, EventVictoryCount={4}, EventDefeatCount={5}, CurrentLevelVictoryCount={6}, Opponent={7}, VictoryCondition={8}, ElapsedTime={9}, LifeTime={10}, StartTimestamp={11}, FinishTimestamp={12}, LevelParameters={13}, CurrentLevelParameters={14}, CurrentLevelParametersIndex={15}, LastStartTimestamp={16}, Completed={17}]", Item, State, TotalVictoryCount, TotalDefeatCount, EventVictoryCount, EventDefeatCount, CurrentLevelVictoryCount, Opponent, VictoryCondition, ElapsedTime, LifeTime, StartTimestamp, FinishTimestamp, LevelParameters, CurrentLevelParameters, CurrentLevelParametersIndex, LastStartTimestamp, Completed);
    }

    /// <summary>
    /// May be null. CheckAllContracts and UpdateCompletedItems test for that before reading ItemId.
    /// </summary>
    public InventorySlot m_ResourceSlot = null;
    /// <summary>
    /// 0 means no contract was found. Otherwise it holds the item id of the first contract that
    /// rewards the resource but outlasts the run.
    /// </summary>
    public int m_ExpiredContractId = 0;
    /// <summary>
    /// Rebuilt by UpdateCompletedItems and deposited by DepositRewardForStartedContracts when a run
    /// ends.
    /// </summary>
    public Pay m_RewardForStartedContracts = default(Pay);
}
