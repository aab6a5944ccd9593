/*
 * Keeps a registry of map building logic objects, forwards per-frame ticks to each, and saves or
 * restores their state as a list of per-building dictionaries under "map_buildings". Restore only
 * updates buildings that are already registered, matched by id, so registration has to happen
 * before it runs. Init empties the registry.
 */
using System.Collections.Generic;
using System.Linq;

public sealed class MapBuildingsManager : BaseManager, IStorable, ITickable
{
    private List<MapBuildingLogic> m_Buildings = new List<MapBuildingLogic>();


    public static MapBuildingsManager Instance
    {
        get
        {
            return GameManager.Instance.GetManager<MapBuildingsManager>();
        }
    }


    public List<MapBuildingLogic> Buildings
    {
        get { return m_Buildings; }
    }


    public override void Init()
    {
        base.Init();
        this.m_Buildings.Clear();
    }


    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        foreach (var building in this.Buildings)
        {
            if (building.m_View)
            {
                building.m_View.Refresh();
            }
        }
    }


    public MapBuildingLogic GetBuilding(int id)
    {
        // Returns null when no registered building has the id.
        return this.m_Buildings.FirstOrDefault(b => b.Id == id);
    }


    public void RegisterBuilding(MapBuildingLogic building)
    {
        // Null and already registered buildings are ignored, so each building appears at most once
        // and is ticked once per call.
        if (building != null && !m_Buildings.Contains(building))
        {
            m_Buildings.Add(building);
        }
    }


    public void Tick(float deltaTime)
    {
        // The count is read once, so buildings registered during the pass are first ticked on the
        // next call.
        for (int i = 0, count = this.m_Buildings.Count; i < count; i++)
        {
            this.m_Buildings[i].Tick(deltaTime);
        }
    }


    public void Store(Dictionary<string, object> gameData)
    {
        List<Dictionary<string, object>> buildingsData = new List<Dictionary<string, object>>();
        foreach (var building in this.Buildings)
        {
            Dictionary<string, object> bldData = new Dictionary<string, object>();
            building.Store(bldData);
            buildingsData.Add(bldData);
        }

        gameData["map_buildings"] = buildingsData;
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
		if (gameData == null)
        {
			gameData = new Dictionary<string, object>();
		}

        var buildingsData = gameData.GetList("map_buildings");
        foreach (var key in buildingsData)
        {
            var entry = key as Dictionary<string, object>;
            int id = entry.GetInt("id");
            // Entries with id 0, and ids with no registered building, are skipped; no new
            // buildings are created.
            if (id != 0)
            {
                MapBuildingLogic building = this.Buildings.FirstOrDefault(b => b.Id == id);
                if (building != null)
                {
                    building.Restore(entry);
                }
            }
        }
        return true;
    }
}
