/*
 * Runs timed map events on transport routes through a fixed set of slots. Each slot waits a random
 * time and then asks CreateMapEvent for an event. If that fails, the slot restarts with a new
 * wait; if it succeeds, the slot holds the event until the event's Finished callback restarts it.
 * Events are instantiated from a prefab and ticked while in the active list. Their Processed and
 * Finished notifications are re-raised as this manager's events, and the event's object is
 * destroyed on finish. Init must run before Tick or RestartSlots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Preloading;
using UnityEngine;


public class MapEventsManager : BaseManager, IStorable, ITickable
{
    public event Action<MapEvent> MapEventProcessed;
    public event Action<MapEvent> MapEventFinished;


    /// <summary>
    /// Sized in Init from the MapEventsCount global parameter, default 3; each slot holds one event
    /// at a time.
    /// </summary>
    private MapEventSlot[] m_EventSlots;
    private MapEvent m_MapEventPrefab;

    /// <summary>
    /// Events created and not yet finished; also used to keep new events off routes and items that
    /// already have one.
    /// </summary>
    private List<MapEvent> m_ActiveEvents = new List<MapEvent>();
    private List<MapEventItem> m_MapEventItems = new List<MapEventItem>();


    public static MapEventsManager Instance
    {
        get
        {
            return GameManager.Instance ? GameManager.Instance.GetManager<MapEventsManager>() : null;
        }
    }


    public override void Init()
    {
        base.Init();

        this.m_EventSlots = new MapEventSlot[GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.MapEventsCount, 3)];
        for (int i = 0; i < this.m_EventSlots.Length; ++i)
        {
            this.m_EventSlots[i] = new MapEventSlot();
            this.RestartSlot(this.m_EventSlots[i]);
        }

        GameObject mapEventPrefab = DynamicContentProvider.Load("Prefabs/MapEvent") as GameObject;
        this.m_MapEventPrefab = mapEventPrefab.GetComponent<MapEvent>();
        if (this.m_MapEventPrefab == null)
        {
            Debug.LogWarning("!!! Cannot load MapEvent Prefab !!!");
        }
    }


    public void Tick(float deltaTime)
    {
        for (int i = 0, count = this.m_EventSlots.Length; i < count; ++i)
        {
            var slot = this.m_EventSlots[i];
            if (slot.State == MapEventSlot.EventSlotState.WaitForActivate)
            {
                slot.ElapsedTime += deltaTime;
                // Only waiting slots count time; active slots stay put until OnEventFinished
                // restarts them.
                if (slot.ElapsedTime > slot.Duration)
                {
                    var mapEvent = this.CreateMapEvent();
                    if (mapEvent != null)
                    {
                        slot.ActiveEvent = mapEvent;
                        slot.State = MapEventSlot.EventSlotState.Active;
                    }
                    else
                    {
                        // No event could be made (level too low, no free route, no matching item),
                        // so the slot waits a fresh random duration before trying again.
                        this.RestartSlot(slot);
                    }
                }
            }
        }

        // Iterates a copy so that an event finishing during this pass, which OnEventFinished
        // removes from m_ActiveEvents, does not change the list being walked.
        MapEvent[] activeEvents = this.m_ActiveEvents.ToArray();
        for (int i = 0, count= activeEvents.Length; i < count; ++i)
        {
            activeEvents[i].Tick(deltaTime);
        }
    }


    private MapEvent CreateMapEvent()
    {
        if (PlayerProfileManager.Instance.PlayerLevel < GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.NonBreakTransportPlayerLevel))
        {
            return null;
        }

        // A route qualifies when it is working, occupied and has no active event, so a new event
        // never goes on a route that already has one.
        RouteLogic[] elligible = RouteManager.Instance.Routes.Where(r => r.State == RouteState.Working && r.Occupied
            && !this.m_ActiveEvents.Any(e => e.Route == r)).ToArray();

        if (elligible.Length == 0)
        {
            return null;
        }

        RouteLogic route = elligible[UnityEngine.Random.Range(0, elligible.Length)];
        Contract contract = ContractManager.Instance.GetContract(route.Id);

        // The chosen route is not retried: if its contract is missing or not in progress, no event
        // is made this time.
        if (contract == null || contract.State != ContractState.InProgress)
        {
            return null;
        }

        // Train routes give Train, water routes give Water and any other route gives Air; only
        // items of that type qualify.
        TransportType type = route is TrainRouteLogic ? TransportType.Train : (route is WaterRouteLogic ? TransportType.Water : TransportType.Air);
        bool mustShowAd = FyberManager.Instance.CanStartOffers(FyberOffersData.FyberVideoType.MapEventHelper);
        bool requireLocationCheck = GameManager.LocationItemId != Location.DEFAULT_ITEM_ID;

        int playerCurrentCityLevel = 0;
        if (requireLocationCheck)
        {
            Location playerCurrentLocation = LocationManager.Instance.FindLocation(GameManager.LocationItemId);
            if (playerCurrentLocation != null)
            {
                playerCurrentCityLevel = playerCurrentLocation.CurrentLevelParameters.m_Level;
            }
        }

        this.m_MapEventItems.Clear();
        var mapEvents = ItemManager.Instance.GetItems<MapEventItem>(false);
        foreach (var mapEventItem in mapEvents)
        {
            if (!mapEventItem.IsAvailable())
            {
                continue;
            }

            if (!mapEventItem.CheckUnlock())
            {
                continue;
            }

            if (mapEventItem.m_TransportType != type)
            {
                continue;
            }

            if (this.m_ActiveEvents.Any(ae => ae.ItemData.m_itemId == mapEventItem.m_itemId))
            {
                continue;
            }

            if (mapEventItem.m_ShowAd && !mustShowAd)
            {
                continue;
            }

            if (requireLocationCheck)
            {
                // When a current location is set, an item that lists required levels needs the
                // location's level among them. A null or empty list accepts any level, and a
                // location that is not found counts as level 0.
                if (mapEventItem.m_RequiredLocationLevels != null && mapEventItem.m_RequiredLocationLevels.Length > 0
                    && !mapEventItem.m_RequiredLocationLevels.Contains(playerCurrentCityLevel))
                {
                    continue;
                }
            }

            this.m_MapEventItems.Add(mapEventItem);
        }

        if (this.m_MapEventItems.Count == 0)
        {
            return null;
        }

        var maxProbability = 0f;
        foreach (MapEventItem mapEventItem in this.m_MapEventItems)
        {
            maxProbability += mapEventItem.m_Probability;
        }

        // This is a weighted pick. With weights 1 and 3 the total is 4; a roll of 2 passes the
        // first item (sum 1) and stops on the second (sum 4). The index bound stops the loop on
        // the last item, and if every weight is 0 the roll is 0 and the first item is taken.
        var currentProbability = UnityEngine.Random.value * maxProbability;
        var i = 0;
        MapEventItem currentItem = null;
        float summ = 0;
        do
        {
            currentItem = this.m_MapEventItems[i];
            summ += currentItem.m_Probability;
            i++;
        } while (summ < currentProbability && i < this.m_MapEventItems.Count);

        if (currentItem == null)
        {
            return null;
        }

        MapEvent mapEvent = UnityEngine.Object.Instantiate(this.m_MapEventPrefab) as MapEvent;
        if (mapEvent == null)
        {
            return null;
        }

        mapEvent.Initialize(currentItem, route);
        mapEvent.Finished += this.OnEventFinished;
        mapEvent.Processed += this.OnMapEventProcessed;
        this.m_ActiveEvents.Add(mapEvent);

        return mapEvent;
    }


    private void OnEventFinished(MapEvent mapEvent)
    {
        this.m_ActiveEvents.Remove(mapEvent);
        // After RestartSlots has cleared the slots, no slot may hold this event, and then none is
        // restarted.
        MapEventSlot slot = this.m_EventSlots.FirstOrDefault(es => es.ActiveEvent == mapEvent);
        if (slot != null)
        {
            this.RestartSlot(slot);
        }

        mapEvent.Finished -= this.OnEventFinished;
        mapEvent.Processed -= this.OnMapEventProcessed;

        // Listeners are notified before the event's game object is destroyed, so they can still
        // read it.
        if (this.MapEventFinished != null)
        {
            this.MapEventFinished.Invoke(mapEvent);
        }

        UnityEngine.Object.Destroy(mapEvent.gameObject);
    }


    private void OnMapEventProcessed(MapEvent sender)
    {
        if (this.MapEventProcessed != null)
        {
            this.MapEventProcessed.Invoke(sender);
        }
    }


    private void RestartSlot(MapEventSlot slot)
    {
        slot.ElapsedTime = 0.0f;

        // The parameters are in minutes: min 2 and max 5 give a wait of 120 to 300 seconds, and
        // with both defaults of 1 the wait is 60 seconds.
        float minTimeSec = GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.MapEventMinTime, 1.0f) * 60.0f;
        float maxTimeSec = GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.MapEventMaxTime, 1.0f) * 60.0f;
        slot.Duration = UnityEngine.Random.Range(minTimeSec, maxTimeSec);
        slot.State = MapEventSlot.EventSlotState.WaitForActivate;
        slot.ActiveEvent = null;
    }


    #region STORING/RESTORING

    public void Store(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            return;
        }
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            gameData = new Dictionary<string, object>();
        }

        return true;
    }
    #endregion


    /// <summary>
    /// This also clears each slot's event reference, so running events keep ticking until they
    /// finish but no longer hold a slot.
    /// </summary>
    public void RestartSlots()
    {
        foreach (var slot in this.m_EventSlots)
        {
            this.RestartSlot(slot);
        }
    }
}


/// <summary>
/// State holder for one slot: its current event, the time waited, the target wait, and whether it
/// is waiting or active.
/// </summary>
public class MapEventSlot
{
    public enum EventSlotState
    {
        WaitForActivate,
        Active
    }


    public MapEvent ActiveEvent { get; set; }
    public float ElapsedTime { get; set; }
    public float Duration { get; set; }
    public EventSlotState State { get; set; }


    public MapEventSlot()
    {
    }
}
