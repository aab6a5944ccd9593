/*
 * Creates and keeps track of one instance's map quarters. CreateMapQuarters loads the quarter
 * profiles, keeps those for the given instance item id and hands each to CreateMapQuarter.
 * CreateMapQuarter finds a prefab named by the zero-padded base item id, or falls back to a shared
 * BaseMapQuarter prefab. It instantiates the prefab, requires both MapQuarterLogic and
 * MapQuarterView, then parents and initializes the logic, binds the view to it and records the
 * logic.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Drameren;

public class MapQuarterContainer : BaseContainer
{
	private const string PathToPrefabs = "Prefabs/MapQuarters/";

    public MapQuarterProfileData m_Profiles;

    private List<MapQuarterLogic> m_Buildings = new List<MapQuarterLogic>();

    public List<MapQuarterLogic> Buildings
    {
        get { return m_Buildings; }
    }

    public void CreateMapQuarters(int instanceItemId)
	{
        m_Profiles = MapQuarterProfileData.LoadProfiles();
		if (m_Profiles == null)
		{
			Debug.LogWarning("Cannot find Profiles prefab");
			return;
		}

		var buildingsProfiles = m_Profiles.m_ProfileList.Where(p => p.m_InstanceItemId == instanceItemId);
		foreach (var item in buildingsProfiles)
		{
			CreateMapQuarter(item);
		}
	}

	public void DestroyAllBuildings()
	{
		DeleteAllChildObjects();
        m_Buildings.Clear();
	}

    public void CreateMapQuarter(MapQuarterProfile profile)
	{
        // D6 pads to six digits: base item id 42 gives "MapQuarter_000042".
        string prefabName = string.Format("MapQuarter_{0:D6}", profile.m_BaseItemId);
        string prefabResourcesPath = string.Format("{0}{1}", PathToPrefabs, prefabName);
        GameObject prefab = DynamicContentProvider.Load(prefabResourcesPath) as GameObject;
        if (prefab == null)
        {
            // Quarters without their own prefab share this one; an error is logged only when both
            // loads fail.
            prefab = DynamicContentProvider.Load(PathToPrefabs + "BaseMapQuarter") as GameObject;

            if (prefab == null)
            {
                Debug.LogError("Cannot find prefab for item " + profile.m_BaseItemId.ToString());
                return;
            }
        }

        GameObject building = GameObject.Instantiate(prefab) as GameObject;

        if (building == null)
        {
            Debug.LogError("Cannot instantiate prefab (item " + profile.m_BaseItemId.ToString() + ")");
            return;
        }

        MapQuarterLogic buildingLogic = building.GetComponent<MapQuarterLogic>();
        if (buildingLogic == null)
        {
            Tools.Destroy(building);
            Debug.LogError("Cannot get component MapQuarterLogic (item " + profile.m_BaseItemId.ToString() + ")");
            return;
        }

        MapQuarterView buildingView = building.GetComponent<MapQuarterView>();
        if (buildingView == null)
        {
            // Both components are required; either one missing destroys the instance, so no
            // half-built quarter stays as a child.
            Tools.Destroy(building);
            Debug.LogError("Cannot get component MapQuarterView (item " + profile.m_BaseItemId.ToString() + ")");
            return;
        }

        buildingLogic.transform.parent = transform;
        buildingLogic.name = "MapQuarter_" + profile.m_BaseItemId.ToString("D6");
        // The logic is initialized from the profile before the view is bound to it.
        buildingLogic.Initialize(profile);
        buildingView.BindLogic(buildingLogic);

        m_Buildings.Add(buildingLogic);
	}
}
