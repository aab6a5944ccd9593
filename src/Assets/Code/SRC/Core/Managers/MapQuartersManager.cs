/*
 * Keeps the registered map quarters, advances them every tick, and saves and loads their state.
 * RegisterQuarter adds quarters, skipping null and duplicates, and Init empties the list. Store
 * writes one dictionary per quarter into a list under "map_quarters". Restore applies each saved
 * entry only to an already registered quarter with the same id, so quarters must be registered
 * before Restore runs. It then starts every prebuilt quarter that is not already working or
 * upgrading.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class MapQuartersManager : BaseManager, IStorable, ITickable
{
    private List<MapQuarterLogic> m_Quarters = new List<MapQuarterLogic>();


    public static MapQuartersManager Instance
    {
        get
        {
            return GameManager.Instance.GetManager<MapQuartersManager>();
        }
    }


    public List<MapQuarterLogic> Quarters
    {
        get { return this.m_Quarters; }
    }


    public override void Init()
    {
        base.Init();
        this.m_Quarters.Clear();
    }


    public MapQuarterLogic GetMapQuarter(int id)
    {
        // Returns null when no quarter has this id. If several quarters share an id, the first
        // registered one wins.
        return this.Quarters.FirstOrDefault(b => b.Id == id);
    }


    public void RegisterQuarter(MapQuarterLogic mapQuarter)
    {
        if (mapQuarter != null && !this.Quarters.Contains(mapQuarter))
        {
            this.Quarters.Add(mapQuarter);
        }
    }


    public void Tick(float deltaTime)
    {
        // The count is read once before the loop, so a quarter registered during a tick is first
        // ticked on the next call.
        for (int i = 0, count = this.Quarters.Count; i < count; i++)
        {
            this.Quarters[i].Tick(deltaTime);
        }
    }


    public void Store(Dictionary<string, object> gameData)
    {
        var quartersData = new List<Dictionary<string, object>>();
        foreach (var quarter in this.Quarters)
        {
            Dictionary<string, object> bldData = new Dictionary<string, object>();
            quarter.Store(bldData);
            quartersData.Add(bldData);
        }

        gameData["map_quarters"] = quartersData;
    }


    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            gameData = new Dictionary<string, object>();
        }

        var quartersData = gameData.GetList("map_quarters");
        foreach (var key in quartersData)
        {
            var entry = key as Dictionary<string, object>;
            int id = entry.GetInt("id");
            // Entries with id 0 are skipped. Entries whose id matches no registered quarter are
            // silently dropped.
            if (id != 0)
            {
                MapQuarterLogic quarter = this.Quarters.FirstOrDefault(b => b.Id == id);
                if (quarter != null)
                {
                    quarter.Restore(entry);
                }
            }
        }

        // This runs after all entries are applied, so the loaded state decides. For example, a
        // prebuilt quarter saved as Upgrading keeps upgrading, while a prebuilt quarter with no
        // saved entry is started.
        foreach (var quarter in this.Quarters)
        {
            if (quarter.MapQuarterProfile.m_Prebuilded
                && quarter.State != MapQuarterState.Working && quarter.State != MapQuarterState.Upgrading)
            {
                quarter.StartWorking();
            }
        }

        return true;
    }
}
