/*
 * Builds the bridge objects for one map instance from the BridgeProfiles data asset. Each
 * instantiated prefab is parented under this container, and its Bridge component is kept in
 * m_Bridges. Any failure along the way logs an error and skips only that bridge.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BridgeContainer : BaseContainer
{
	public const string PathToPrefabs = "Prefabs/Bridges/";

	private List<Bridge> m_Bridges = new List<Bridge>();

	public List<Bridge> Bridges
	{
		get
		{
			return m_Bridges;
		}
	}

	public void CreateBridges(int instanceItemId)
	{
		BridgeProfileData profileData = DynamicContentProvider.Load("GameData/MapObjectProfiles/BridgeProfiles") as BridgeProfileData;

		if (profileData == null)
		{
			Debug.LogError("Cannot load BridgeProfileData");
			return;
		}

		foreach (BridgeProfile profile in profileData.m_BridgeProfiles.Where(arg => arg.m_InstanceItemId == instanceItemId))
		{
			CreateBridge(profile);
		}
	}

	public void DestroyAllBridges()
	{
		m_Bridges.Clear();
		DeleteAllChildObjects();
	}

	public void CreateBridge(BridgeProfile profile)
	{
		if (profile == null)
		{
			Debug.LogError("Cannot create Bridge. BridgeProfile is null");
			return;
		}

		// The prefab name pads the item id to six digits, so item id 42 loads
		// Prefabs/Bridges/Bridge-000042.
		string prefabPath = PathToPrefabs + "Bridge-" + profile.m_ItemId.ToString("D6");
		GameObject prefab = DynamicContentProvider.Load(prefabPath) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Cannot create Bridge. Cannot load prefab - " + prefabPath);
			return;
		}

		GameObject obj = GameObject.Instantiate(prefab) as GameObject;
		if (obj == null)
		{
			Debug.LogError("Cannot create Bridge. Cannot instantiate prefab - " + prefab.ToString());
			return;
		}
		obj.transform.parent = transform;

		Bridge bridge = obj.GetComponent<Bridge>();
		if (bridge == null)
		{
			Debug.LogError("Cannot create Bridge. Cannot get component Bridge on object - " + obj.ToString());
			// The instance is already parented under this container, so it is destroyed rather
			// than left as a child without a Bridge.
			Drameren.Tools.Destroy(obj);
			return;
		}

		bridge.Initialize(profile);
		m_Bridges.Add(bridge);
	}
}
