/*
 * Collects the map zones for the current location, either from a "Zones" child or from a prefab
 * keyed by location id, and indexes them by item id. Restore applies the saved opened state, and
 * Store writes back the ids of open zones. Starting, resuming or adding a zone item to the
 * inventory only sets a pending flag. The next Tick consumes the flag and opens every closed zone
 * that borders an open zone and has its item in stock, spending one item per zone. Init must run
 * before OnInstanceStart and Restore, because both walk the collected list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GlobalMapZoneManager : BaseManager, IStorable, ITickable
{
    private const string WATER_OBJECT_NAME = "Water";
    private const string WATERFALL_OBJECT_NAME = "Waterfalls";

   public event Action<GlobalMapZone> ZoneOpenedStateChange;

    private Transform m_zoneContainer;
    private List<GlobalMapZone> m_Zones = new List<GlobalMapZone>();
    private Dictionary<int, GlobalMapZone> m_ZonesLookup = new Dictionary<int, GlobalMapZone>();

    /// <summary>
    /// Coalesces any number of triggers between ticks into a single inventory check.
    /// </summary>
    private bool m_PendingRefreshFlag;

    void ITickable.Tick(float deltaTime)
    {
        if (m_PendingRefreshFlag)
        {
            m_PendingRefreshFlag = false;
            this.Refresh();
        }
    }

    #region Public

    public static GlobalMapZoneManager Instance 
    {
        get 
        {
            return GameManager.Instance != null ? GameManager.Instance.GetManager<GlobalMapZoneManager>() : null;
        }
    }

    public List<GlobalMapZone > Zones
    {
        get { return this.m_Zones; }
    }

    /// <summary>
    /// Does nothing outside play mode. Only direct children of the container that carry
    /// GlobalMapZone are registered. If two zones share an item id, both stay in m_Zones but the
    /// lookup keeps the later one. Example path for location 5: "Prefabs/GlobalMapZones/Zones_5".
    /// </summary>
    public override void Init()
    {        
        if (!Application.isPlaying)
            return;

        m_zoneContainer = transform.FindChild("Zones");

        if (m_zoneContainer == null)
        {
            var path = "Prefabs/GlobalMapZones/Zones_" + GameManager.LocationItemId.ToString();
            var prefab = DynamicContentProvider.Load(path) as GameObject;
            if (prefab != null)
            {
                var instance = GameObject.Instantiate(prefab) as GameObject;
                m_zoneContainer = instance.transform;
                m_zoneContainer.parent = this.transform;                
            }            
        }


        if (m_zoneContainer != null)
        { 
            foreach (Transform child in m_zoneContainer)
            {
                if (child != null)
                {
                    var zone = child.GetComponent<GlobalMapZone>();
                    if (zone != null)
                    {
                        m_Zones.Add(zone);
                        m_ZonesLookup[zone.m_itemId] = zone;   
                        zone.OpenedStateChange += OnOpenedStateChange;
                    }
                }
            }
        }

        SetWaterActive(RunOptions.Container.ShowWater.GetValue());
    }

    /// <summary>
    /// Subscribes to each zone's inventory slot so a newly added zone item schedules a check. Zones
    /// without a slot get no subscription, but they are still checked whenever another trigger
    /// fires. It also schedules a first check and registers for ticks at a 1.0 interval.
    /// </summary>
    public override void OnInstanceStart()
    {
        base.OnInstanceStart();

        var inventory = InventoryManager.Instance;

        foreach(var zone in this.Zones)
        {
            var slot = inventory.GetSlot(zone.Item.m_itemId);
            if (slot != null)
            { 
                slot.OnItemAdd += OnInventoryZoneItemAdded;
            }
        }

        m_PendingRefreshFlag = true;
        LogicTimeManager.Instance.RegisterObject(this, 1.0f);
    }

    /// <summary>
    /// Resuming schedules a check, since inventory may have changed while paused.
    /// </summary>
    public override void OnPause(bool paused)
    {
        base.OnPause(paused);

        if (!paused)
        {
            m_PendingRefreshFlag = true;
        }
    }

    #endregion Public

    #region Do process events

    /// <summary>
    /// Queues the new-zone window before forwarding the event.
    /// </summary>
    private void OnOpenedStateChange(GlobalMapZone zone)
    {
        WindowsManager.Instance.EnqueueWindow("UINewZoneWindow", zone);

        if (this.ZoneOpenedStateChange != null)
        {
            this.ZoneOpenedStateChange.Invoke(zone);
        }
    }

    #endregion Do process events

    #region Store / Restore

    /// <summary>
    /// An unknown id logs a warning and returns null, so callers must handle null.
    /// </summary>
    public GlobalMapZone GetGlobalMapZone(int zoneItemId)
    {
        GlobalMapZone zone = null;

        if (m_ZonesLookup.TryGetValue(zoneItemId, out zone))
        {
            return zone;
        }
        
        Debug.LogWarning("Zone with item Id: " + zoneItemId.ToString() + " not found");
        return null;
    }

    public void Store(Dictionary<string, object> gameData)
    {
        var zones = new List<int>();

        foreach (var zone in this.Zones)
        {
            if (zone.Opened)
            {
                zones.Add(zone.m_itemId);            
            }
        }

        gameData["openedGlobalMapZones"] = zones;
    }

    /// <summary>
    /// Null data is treated as empty, which leaves every zone closed. Convert.ToInt32 accepts
    /// whatever boxed numeric type the list holds. Every zone's state is set before any balloon
    /// refresh runs, so each refresh sees the full restored state.
    /// </summary>
    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            Debug.Log("game Data is null");
            gameData = new Dictionary<string, object>();
        }

        var zones = gameData.GetList("openedGlobalMapZones");
        var openedZones = new List<int>(32);

        foreach (var object_zone in zones)
        {
            var zone_str = Convert.ToInt32(object_zone);
            openedZones.Add(zone_str);
        }

        foreach (var zone in Zones)
        {
            var opened = openedZones.Contains(zone.m_itemId); 
            zone.Initialize(opened);
        }

        foreach (var zone in Zones)
        {
            zone.RefreshBaloon();
        }

        return true;
    }

    /// <summary>
    /// Toggles the two named children together; a missing child only logs a warning.
    /// </summary>
    public void SetWaterActive(bool active)
	{
        Transform waterTransform = transform.FindChild(WATER_OBJECT_NAME);
        Transform waterfallTransform = transform.FindChild(WATERFALL_OBJECT_NAME);

        if (waterTransform != null && waterTransform.gameObject != null)
        {
            waterTransform.gameObject.SetActive(active);
        }
        else
        {
            Debug.LogWarning("Cant fund water object. Name: " + WATER_OBJECT_NAME);
        }

        if (waterfallTransform != null && waterfallTransform.gameObject != null)
        {
            waterfallTransform.gameObject.SetActive(active);
        }
        else
        {
            Debug.LogWarning("Cant fund waterfalls object. Name: " + WATERFALL_OBJECT_NAME);
        }
	}

    #endregion Store / Restore

    private void OnInventoryZoneItemAdded(InventorySlot sender, int amount)
    {
        m_PendingRefreshFlag = true;
    }

    /// <summary>
    /// Opens a zone only if it is closed, borders an open zone and its slot holds at least one
    /// item. The item is removed only when OpenInstant reports success, so a failed opening costs
    /// nothing.
    /// </summary>
    private void CheckInventory()
    {
        var inventory = InventoryManager.Instance;

        foreach (var zone in this.Zones)
        {
            if (!zone.Opened && zone.AnyNeighbourZoneOpened())
            {
                var slot = inventory.GetSlot(zone.Item.m_itemId);
                if (slot != null && slot.Amount > 0)
                {
                    if (zone.OpenInstant())
                    {
                        slot.RemoveItems(1);
                    }
                }
            }
        }
    }


    private void Refresh()
    {
        this.CheckInventory();
    }
}

/// <summary>
/// Serializable pair of an integer id and a string; its public fields can be serialized by Unity.
/// </summary>
[Serializable]
public class Parameter
{
    public int id;
    public string data;
}
