/*
 * Creates and keeps track of one instance's map buildings. CreateBuildings loads the building
 * profiles, keeps those with a matching instance item id, and passes each to CreateBuilding.
 * CreateBuilding loads the prefab named after the profile's base item id, instantiates it under
 * this container, initializes its MapBuildingLogic and records it. DestroyAllBuildings removes the
 * child objects and clears the list together, and RefreshAllBuildings refreshes each recorded
 * building's view.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drameren;

public class MapBuildingContainer : BaseContainer
{
    private const string PathToPrefabs = "Prefabs/MapBuildings/";

    public MapBuildingProfileData m_Profiles;

    private List<MapBuildingLogic> m_Buildings = new List<MapBuildingLogic>();

    public List<MapBuildingLogic> Buildings { get { return m_Buildings;} }

    /// <summary>
    /// Создает здания для инстанса с указанным идентификатором
    /// </summary>
	public void CreateBuildings(int instanceItemId)
    {
        // Profiles are reloaded on every call; if loading fails, m_Profiles is left null and
        // nothing is created.
        m_Profiles = MapBuildingProfileData.LoadProfiles();
        if (m_Profiles == null)
        {
            Debug.LogWarning("Cannot find Profiles prefab");
            return;
        }
        var buildingsProfiles = m_Profiles.m_ProfileList.Where(p => p.m_InstanceItemId == instanceItemId);
        foreach (var item in buildingsProfiles)
        {
            CreateBuilding(item);
        }
	}

    public void DestroyAllBuildings()
    {
        DeleteAllChildObjects();
        m_Buildings.Clear();
    }

    public void RefreshAllBuildings()
    {
        foreach (var item in Buildings)
        {
            item.m_View.Refresh();
        }
    }

    public void CreateBuilding(MapBuildingProfile profile)
	{
        // Example: base item id 42 gives "Prefabs/MapBuildings/Building_42", with no zero padding.
        string prefabResourcesPath = string.Format("{0}Building_{1}", PathToPrefabs, profile.m_BaseItemId.ToString());
        GameObject prefab = DynamicContentProvider.Load(prefabResourcesPath) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Cannot find prefab for item " + prefabResourcesPath);
            return;
        }

        GameObject building = GameObject.Instantiate(prefab) as GameObject;

        if (building == null)
        {
            Debug.LogError("Cannot instantiate prefab (item " + profile.m_BaseItemId.ToString() + ")");
            return;
        }

        MapBuildingLogic buildingLogic = building.GetComponent<MapBuildingLogic>();
        if (buildingLogic == null)
        {
            // The instance is destroyed here so that a child without MapBuildingLogic is not left
            // outside m_Buildings.
            Tools.Destroy(building);
            Debug.LogError("Cannot get component MapBuildingLogic (item " + profile.m_BaseItemId.ToString() + ")");
            return;
        }

        buildingLogic.transform.parent = transform;
        buildingLogic.name = "Building_" + profile.m_BaseItemId.ToString();
        buildingLogic.Initialize(profile);

        // Only buildings that passed every check are recorded and reached by RefreshAllBuildings.
        m_Buildings.Add(buildingLogic);

	}

}
