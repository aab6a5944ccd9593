/*
 * Manages the game's locations. It builds one Location per location item, ticks them, closes
 * completed ones with rewards and result windows, and keeps HUD shields for event locations up to
 * date. LocationManager is ticked from the shared list of the logic time manager at a 1 s
 * interval. Each tick advances every location, closes the ones marked Completed, and every five
 * seconds recomputes the shields. Starting a location runs CheckStartLocation, charges the price,
 * clears stored per-location data and then loads the location. LocationEventItemsCounter keeps
 * per-item totals of amounts added to the inventory slots registered for a location.
 */
using Drameren;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only positive additions are counted, so taking items out never lowers a total.
/// </summary>
public class LocationEventItemsCounter
{
    /// <summary>
    /// The set keeps a slot from being subscribed twice.
    /// </summary>
    HashSet<InventorySlot> m_Slots = new HashSet<InventorySlot>();
    Dictionary<int, int> m_ItemsCounters = new Dictionary<int, int>();

    public void RegisterSlot(InventorySlot slot)
    {
        if (m_Slots.Add(slot))
        {
            slot.OnItemAdd += OnSlotItemAdded;
        }
    }

    public void UnregisterSlot(InventorySlot slot)
    {
        if (m_Slots.Remove(slot))
        {
            slot.OnItemAdd -= OnSlotItemAdded;
        }
    }

    private void OnSlotItemAdded(InventorySlot slot, int delta)
    {
        IncreaseCounter(slot.ItemId, delta);
    }

    /// <summary>
    /// Items with no entry read as 0.
    /// </summary>
    public int GetCounter(int itemId)
    {
        int count;
        if (!m_ItemsCounters.TryGetValue(itemId, out count))
            count = 0;

        return count;
    }

    /// <summary>
    /// Zero or negative deltas are ignored; adding 3 and then 2 of one item id gives a total of 5.
    /// </summary>
    public void IncreaseCounter(int itemId, int delta)
    {
        if (delta > 0)
        {
            int count;
            if (!m_ItemsCounters.TryGetValue(itemId, out count))
                count = 0;

            m_ItemsCounters[itemId] = count + delta;
        }
    }

    /// <summary>
    /// Clears the totals but keeps the slot subscriptions.
    /// </summary>
    public void Reset()
    {
        m_ItemsCounters.Clear();
    }

    /// <summary>
    /// Written as a list of item_id and count pairs; totals that are not positive are left out.
    /// </summary>
    public Dictionary<string, object> Store()
    {
        var itemsCounters = new List<object>(m_ItemsCounters.Count);
        foreach (KeyValuePair<int, int> pair in m_ItemsCounters)
        {
            if (pair.Value > 0)
            {
                object countersData = new Dictionary<string, int>
                {
                    { "item_id", pair.Key },
                    { "count", pair.Value }
                };

                itemsCounters.Add(countersData);
            }
        }

        return new Dictionary<string, object>
        {
            { "items_counters", itemsCounters }
        };
    }

    /// <summary>
    /// Entries that are not dictionaries, or that have a non-positive id or count, are skipped.
    /// Valid entries overwrite the total for their id, and totals already held for other ids stay,
    /// since nothing is cleared first.
    /// </summary>
    public void Restore(Dictionary<string, object> data)
    {
        var countersList = data.GetList<object>("items_counters", null);
        if (countersList != null)
        {
            foreach (var listData in countersList)
            {
                var counterData = listData as Dictionary<string, object>;
                if (counterData != null)
                {
                    int itemId = counterData.GetInt("item_id", 0);
                    int count = counterData.GetInt("count", 0);
                    if (itemId > 0 && count > 0)
                    {
                        m_ItemsCounters[itemId] = count;
                    }
                }
            }
        }
    }
}

public class LocationManager : BaseManager, IStorable, ITickable
{
    public static LocationManager Instance
    {
        get
        {
            if (GameManager.Instance != null)
                return GameManager.Instance.GetManager<LocationManager>();
            else
                return null;
        }
    }

    /// <summary>
    /// Highest number of non-idle locations of one type at the same time.
    /// </summary>
    public const int MAX_WORKING_LOCATIONS_PER_TYPE = 1;

    /// <summary>
    /// Seconds between shield refreshes.
    /// </summary>
    private const float UPDATE_SHIELD_DELAY = 5f;
    /// <summary>
    /// Counts down by tick deltas and starts at 0, so the first tick with a positive delta
    /// refreshes the shields.
    /// </summary>
    private float m_UpdateShildsCounter;

    private List<Location> m_Locations = new List<Location>();
    public List<Location> Locations
    {
        get { return m_Locations; }
    }

    /// <summary>
    /// Holds rewards earned in one location that are to be paid into another.
    /// </summary>
    private LocationPendingPayController m_PendingPaysController = new LocationPendingPayController();
    public LocationPendingPayController PendingPaysController
    {
        get { return m_PendingPaysController; }
    }

    public event Action<Location> LocationStart;
    public event Action<Location> LocationClose;

    /// <summary>
    /// Each location reads its own section, found by its item id as a string; saved sections for
    /// ids with no Location are ignored.
    /// </summary>
    bool IStorable.Restore(Dictionary<string, object> data)
    {
        var locationsData = data.GetData("locations");
        foreach (Location location in Locations)
        {
            string locationKey = location.Item.m_itemId.ToString();
            var locationData = locationsData.GetData(locationKey);
            location.Restore(locationData);
        }

        PendingPaysController.Restore(data.GetData("pending_pays"));
        return true;
    }

    /// <summary>
    /// Saves each location's data under its item id as a string, plus the pending pays.
    /// </summary>
    void IStorable.Store(Dictionary<string, object> data)
    {
        var locationsData = new Dictionary<string, object>(Locations.Count);
        foreach (Location location in Locations)
        {
            string locationKey = location.Item.m_itemId.ToString();
            var locationData = location.Store();
            locationsData[locationKey] = locationData;
        }

        data["locations"] = locationsData;
        data["pending_pays"] = PendingPaysController.Store();
    }

    /// <summary>
    /// Every location is ticked before completion is checked, so a location that completes during
    /// this tick is closed in the same call. The shield countdown uses the delta passed in, which
    /// can be a large batched offline span.
    /// </summary>
    void ITickable.Tick(float deltaTime)
    {
        m_UpdateShildsCounter -= deltaTime;

        foreach (Location location in Locations)
        {
            location.Tick(deltaTime);
        }

        foreach (Location location in Locations)
        {
            if (location.Completed)
            {
                CloseLocation(location);
            }
        }

        if (m_UpdateShildsCounter < 0f)
        {
            m_UpdateShildsCounter = UPDATE_SHIELD_DELAY;
            RefreshEventLocationShields();
        }
    }

    public Location FindLocation(int locationItemId)
    {
        return m_Locations.FirstOrDefault(arg => arg.Item.m_itemId == locationItemId);
    }

    /// <summary>
    /// The default location item is skipped, so it has no Location and FindLocation returns null
    /// for it. Only the location being played gets its condition resource slot; the others get
    /// null.
    /// </summary>
    public override void Init()
    {
        base.Init();

        IEnumerable<LocationItem> locationItems = PrefabData<ItemManager>.Instance.GetItems<LocationItem>();
        foreach (var locationItem in locationItems)
        {
            if (locationItem.m_itemId != Location.DEFAULT_ITEM_ID)
            {
                InventorySlot locationItemConditionSlot;
                if (locationItem.m_itemId == GameManager.LocationItemId)
                {
                    locationItemConditionSlot = InventoryManager.Instance.GetSlot(locationItem.m_ConditionResourceItemId);
                }
                else
                {
                    locationItemConditionSlot = null;
                }

                Location location = new Location(locationItem, locationItemConditionSlot);
                Locations.Add(location);
            }
        }

        //Event items availability by location
        foreach (InventorySlot slot in InventoryManager.Instance.GetSlots())
        {
            // Items with location availability limits feed the event counter of each listed
            // location; ids without a Location are skipped.
            if (slot.Item.m_AvailabilityLocationLimit != null && slot.Item.m_AvailabilityLocationLimit.Length > 0)
            {
                foreach (AvailabilityLocationLimitParameters parameters in slot.Item.m_AvailabilityLocationLimit)
                {
                    Location location = FindLocation(parameters.m_LocationItemId);
                    if (location != null)
                    {
                        location.EventItemsCounter.RegisterSlot(slot);
                    }
                }
            }
        }
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();

        // Pays out the pending rewards addressed to the location being loaded.
        PendingPaysController.DepositForLocation(GameManager.LocationItemId);
    }

    /// <summary>
    /// Applies the server's start and finish times. For a working location, when server time is
    /// known, LifeTime is recomputed so the location ends at the new finish time. With finish
    /// 10000, server time 9900 and ElapsedTime 50, LifeTime becomes 150. A finish already in the
    /// past gives LifeTime equal to ElapsedTime, and no finish time gives 0.
    /// </summary>
    public void RefreshLocationsWithServerProfiles(List<LocationServerProfile> serverProfiles)
    {
        var curServerTime = LogicTimeManager.Instance.ServerTime;
        foreach (var serverProfile in serverProfiles)
        {
            Location location = FindLocation(serverProfile.m_ItemId);
            if (location != null)
            {
                location.AlterActivityTimeInterval(serverProfile.m_StartTimestamp, serverProfile.m_FinishTimestamp);
                if (curServerTime > 0 && location.State == LocationState.Working)
                {
                    if (location.FinishTimestamp > 0)
                    {
                        float remainedTime = Mathf.Max(0f, location.FinishTimestamp - curServerTime);
                        location.LifeTime = location.ElapsedTime + remainedTime;
                    }
                    else
                    {
                        location.LifeTime = 0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a controller only for locations of the event type.
    /// </summary>
    public UIHUDShieldController GetEventLocationShield(int locationId)
    {
        Location location = m_Locations.FirstOrDefault(x => x.Item.m_LocationType == LocationType.Event && x.Item.m_itemId == locationId);
        if (location != null)
        {
            return GUIManager.Instance.LeftHud.ShieldPanel.GetController(location);
        }

        return null;
    }

    /// <summary>
    /// An event location gets a shield when it is working while the player is elsewhere, or when it
    /// is idle and could be started while the player is on the default location. The location being
    /// played never gets one. All removals run before any creation.
    /// </summary>
    private void RefreshEventLocationShields()
    {
        List<Location> shieldedLocations = new List<Location>();
        List<Location> nonshieldedLocations = new List<Location>();
        foreach (Location location in m_Locations.Where(x => x.Item.m_LocationType == LocationType.Event))
        {
            bool isShield;
            if (location.Item.m_itemId == GameManager.LocationItemId)
            {
                isShield = false;
            }
            else if (location.State == LocationState.Working)
            {
                isShield = true;
            }
            else if (location.State == LocationState.Idle)
            {
                if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
                {
                    if (CheckStartLocation(location))
                    {
                        isShield = true;
                    }
                    else
                    {
                        isShield = false;
                    }
                }
                else
                {
                    isShield = false;
                }
            }
            else
            {
                isShield = false;
            }

            if (isShield)
            {
                shieldedLocations.Add(location);
            }
            else
            {
                nonshieldedLocations.Add(location);
            }
        }

        foreach (var nonshieldedLocation in nonshieldedLocations)
        {
            GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(nonshieldedLocation);
        }

        foreach (var shieldedLocation in shieldedLocations)
        {
            GUIManager.Instance.LeftHud.ShieldPanel.CreateShield(shieldedLocation);
        }
    }

    /// <summary>
    /// Checks run in a fixed order, and the first one that fails sets the reason and returns false.
    /// Time limits apply only when set above 0 and need a known server time. The window includes
    /// its start and excludes its finish, so start 100 and finish 200 accept server times 100
    /// through 199. Victories plus defeats count toward the completion limit.
    /// </summary>
    public bool CheckStartLocation(Location location, OptionalOut<string> failureReason = null)
    {
        var serverTime = LogicTimeManager.Instance.ServerTime;
        bool isTimechecksPossible = serverTime > 0;
        bool isStartLimitation = location.StartTimestamp > 0;
        bool isFinishLimitation = location.FinishTimestamp > 0;
        bool isTimestampsDefined = isStartLimitation || isFinishLimitation;

        // Every non-idle location of the same type counts, this one included. With a limit of 1, a
        // location that is already running fails here, before the state check.
        if (Locations.Count(arg =>
            arg.State != LocationState.Idle &&
            arg.Item.m_LocationType == location.Item.m_LocationType) >= MAX_WORKING_LOCATIONS_PER_TYPE)
        {
            if (failureReason != null)
                failureReason.Value = "Working locations limit reached";
            return false;
        }

        if (location.State != LocationState.Idle)
        {
            if (failureReason != null)
                failureReason.Value = string.Format("Invalid location state location={0}", location);
            return false;
        }

        if (isTimestampsDefined && !isTimechecksPossible)
        {
            if (failureReason != null)
                failureReason.Value = string.Format("Invalid server time location={0}", location);
            return false;
        }

        if (isTimestampsDefined)
        {
            if (isStartLimitation && serverTime < location.StartTimestamp)
            {
                if (failureReason != null)
                    failureReason.Value = string.Format("Start time error location={0}", location);
                return false;
            }

            if (isFinishLimitation && serverTime >= location.FinishTimestamp)
            {
                if (failureReason != null)
                    failureReason.Value = string.Format("Finish time error location={0}", location);
                return false;
            }
        }

        bool isCompleteCountLimitEnabled = location.Item.m_CompleteCountLimit > 0;
        if (isCompleteCountLimitEnabled)
        {
            var completedCount = location.EventVictoryCount + location.EventDefeatCount;
            if (completedCount >= location.Item.m_CompleteCountLimit)
            {
                if (failureReason != null)
                    failureReason.Value = string.Format("Complete count per event limit reached location={0}", location);
                return false;
            }
        }

        if (!location.Item.CheckUnlock())
        {
            if (failureReason != null)
                failureReason.Value = string.Format("Location item locked location={0}", location);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Steps run in this order: validate, charge, clear this location's stored data in three
    /// stores, set the lifetime, notify, optionally share, then load. If the player cannot pay,
    /// CheckWithdraw gets a callback that calls StartLocation again, so every check is repeated.
    /// </summary>
    public void StartLocation(int locationItemId)
    {
        var serverTime = LogicTimeManager.Instance.ServerTime;

        Location location = FindLocation(locationItemId);
        if (location == null)
        {
            Debug.LogError(String.Format("Location not found locationItemId={0}", locationItemId));
            return;
        }

        OptionalOut<string> checkResult = new OptionalOut<string>();
        if (!CheckStartLocation(location, checkResult))
        {
            Debug.LogError(checkResult.Value ?? string.Empty);
            return;
        }

        if (!Tools.CheckWithdraw(location.GetStartPrice(), null, null, () => StartLocation(locationItemId), null, null))
        {
            return;
        }
        Tools.Withdraw(location.GetStartPrice(), GameTransactionContextType.location, location.Item.m_itemId);

        // Clearing the per-location data first means a new run does not inherit timestamps,
        // inventory or storage from an earlier run of the same location.
        LogicTimeManager.Instance.ResetLocationData(locationItemId);
        InventoryManager.Instance.ResetLocationData(locationItemId);
        GameManager.Instance.StorageController.ResetLocationData(locationItemId);


        float lifeTime;
        // Lifetime is the time left until the finish; it is 0 with no finish time, and Mathf.Max
        // also makes it 0 when the finish has already passed.
        if (location.FinishTimestamp > 0)
        {
            lifeTime = Mathf.Max(0f, location.FinishTimestamp - serverTime);
        }
        else
        {
            lifeTime = 0f;
        }
        location.Start(lifeTime, serverTime);

        if (LocationStart != null)
            LocationStart(location);

        if (location.Item.m_LocationType == LocationType.Event &&
            FacebookManager.Instance.PlayerSharingEnabled)
        {
            var graphStory = FacebookGraphStoryBuilder.BuildLocationStart(location.Item.m_itemId);
            FacebookManager.Instance.ShareGraphStory(graphStory);
        }

        GameManager.Instance.LoadLocation(location.Item.m_itemId);
    }

    /// <summary>
    /// Does nothing until the game is initialized. The rewards and the level index are read before
    /// Close. The level-up reward is added only when Close raised the level index, for example from
    /// 2 to 3. A defeat pays nothing. Statistics and LocationClose run on both paths.
    /// </summary>
    private void CloseLocation(Location location)
    {
        if (!GameManager.Instance.IsInitialized)
            return;

        LocationVictoryConditionInfo conditionReward = location.VictoryCondition.GetInfo();
        bool isVictory = location.State == LocationState.CompletedWithVictory;
        if (isVictory)
        {
            Pay conditionPay = location.GetVictoryReward();
            Pay levelUpPay = location.GetLevelUpReward();
            var prevLevelIndex = location.CurrentLevelParametersIndex;

            location.Close();

            Pay totalPay;
            if (location.CurrentLevelParametersIndex > prevLevelIndex)
            {
                totalPay = Pay.Add(conditionPay, levelUpPay);
            }
            else
            {
                totalPay = conditionPay;
            }

            GrantReward(totalPay);
            DisplayVictoryWindow(location, totalPay, conditionReward, prevLevelIndex);
        }
        else
        {
            var prevLevelIndex = location.CurrentLevelParametersIndex;

            location.Close();

            DisplayDefeatWindow(location, conditionReward, prevLevelIndex); 
        }

        StatisticsManager.Instance.ReportLocationComplete(location.Item.m_itemId, isVictory);

        if (LocationClose != null)
            LocationClose(location);
    }

    /// <summary>
    /// On the default location the reward is deposited right away; anywhere else it is queued as a
    /// pending pay for the default location.
    /// </summary>
    private void GrantReward(Pay reward)
    {
        if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
        {
            Tools.Deposit(reward, GameTransactionContextType.location, Location.DEFAULT_ITEM_ID);
        }
        else
        {
            var pendingPay = new LocationPendingPay(Location.DEFAULT_ITEM_ID, false, reward, true);
            PendingPaysController.PendingPays.Add(pendingPay);
        }
    }

    public void DisplayStartWindow(Location location)
    {
        var windowContext = new UILocationStartWindow.ContextData();
        windowContext.m_Location = location;

        // The Christmas location's start window shows snow.
        if (location.Item.m_itemId == Location.CHRISTMAS_ITEM_ID)
        {
            windowContext.m_UseSnow = true;
        }

        WindowsManager.Instance.OpenWindow("UILocationStartWindow", windowContext, true, false);
    }

    /// <summary>
    /// Chooses the victory window by location id and opens nothing when the context string is
    /// empty. The level index passed in is the one from before closing.
    /// </summary>
    private void DisplayVictoryWindow(Location location, Pay reward, LocationVictoryConditionInfo victoryConditionInfo, int levelIndex)
    { 
        var locationCompletedWindowContext = new LocationCompletedWindowContext(location.Item.m_itemId, reward, victoryConditionInfo, levelIndex);
        var contextString = locationCompletedWindowContext.ToContextString();
        if (!string.IsNullOrEmpty(contextString))
        {
            if(location.Item.m_itemId == Location.CHRISTMAS_ITEM_ID || location.Item.m_itemId == Location.AIR_EVENT_ITEM_ID)
            {
                WindowsManager.Instance.OpenAssuredWindow("UILocationVictoryWinterWindow", contextString);
            }
            else if(location.Item.m_itemId == Location.COFFEE_EVENT_ITEM_ID)
            {
                WindowsManager.Instance.OpenAssuredWindow("UICoffeeLocationVictoryWindow", contextString);
            }
            else
            {
                WindowsManager.Instance.OpenAssuredWindow("UILocationVictoryWindow", contextString);
            }
           
        }
    }

    /// <summary>
    /// The defeat window shows an empty reward and the level index from before closing.
    /// </summary>
    private void DisplayDefeatWindow(Location location, LocationVictoryConditionInfo victoryConditionInfo, int levelIndex)
    {
        var locationCompletedWindowContext = new LocationCompletedWindowContext(location.Item.m_itemId, Pay.Empty, victoryConditionInfo, levelIndex);
        var contextString = locationCompletedWindowContext.ToContextString();
        if (!string.IsNullOrEmpty(contextString))
        {
            WindowsManager.Instance.OpenAssuredWindow("UILocationDefeatWindow", contextString);
        }
    }
}

/// <summary>
/// Start and finish timestamps from the server for one location item, applied by
/// RefreshLocationsWithServerProfiles.
/// </summary>
public class LocationServerProfile
{
    public int m_ItemId;
    public long m_StartTimestamp;
    public long m_FinishTimestamp;
}
