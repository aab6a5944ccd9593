/*
 * Spawns city objects for one map instance from the CityProfiles data asset, and later finds or
 * deletes them. AddCity places each BaseCity prefab at the bottom coordinate of its tile on the
 * buildings layer. It attaches FakeCityLogic or CityLogic depending on the item's m_VisualOnly
 * flag. Lookups work two ways: GetCity searches every CityLogic among descendants, including
 * inactive ones, by profile id. FindCity checks only the CityMapSprite of direct children, by tile
 * id.
 */
using UnityEngine;
using System.Linq;

public class CityMapContainer : BaseContainer
{
	public void CreateCities(int instanceItemId)
	{
		CityProfileData profileData = DynamicContentProvider.Load("GameData/MapObjectProfiles/CityProfiles") as CityProfileData;

		if (profileData == null)
		{
			Debug.LogError("Cannot load CityProfileData");
			return;
		}

		foreach (CityProfile profile in profileData.m_CityProfiles.Where(c => c.m_InstanceItemId == instanceItemId))
		{
			AddCity(profile);
		}
	}

	public CityLogic[] GetCities()
	{
		return GetComponentsInChildren<CityLogic>(true);
	}

	public CityLogic GetCity(int cityId)
	{
		foreach(CityLogic city in GetComponentsInChildren<CityLogic>(true))
		{
			if (city.Profile.m_Id == cityId)
			{
				return city;
			}
		}
		return null;
	}

	public CityMapSprite FindCity(int tileId)
	{
		foreach (Transform child in transform)
		{
			CityMapSprite city = child.GetComponent<CityMapSprite>();
			if (city != null && city.m_tileId == tileId)
			{
				return city;
			}
		}
		return null;
	}

	public CityMapSprite AddCity(CityProfile profile)
	{
		GameObject cityPrefab = DynamicContentProvider.Load<GameObject>("Prefabs/BaseCity");
		GameObject cityGameObject = GameObject.Instantiate( cityPrefab ) as GameObject;

		cityGameObject.transform.parent = transform;
		Vector2 tileNewPos = GameGrid.GetTileBottomCoord(profile.m_TileId);
		cityGameObject.transform.position = new Vector3(tileNewPos.x, tileNewPos.y, GameGrid.BuildingsLayer);

		//hack
		var cityItem = PrefabData<ItemManager>.Instance.GetItem(profile.m_ItemId) as CityItem;
		CityLogic cityLogic;

		// Visual-only city items get FakeCityLogic and all others get the full CityLogic; both are
		// initialized with the same profile.
		if (cityItem.m_VisualOnly)
		{
			cityLogic = cityGameObject.AddComponent<FakeCityLogic>();
		}
		else
		{
			cityLogic = cityGameObject.AddComponent<CityLogic>();
		}

		cityLogic.Initialize(profile);

		// The prefab may already carry a CityMapSprite, so one is added only if it is missing; its
		// tile id is set before Initialize.
		CityMapSprite cityMapSprite = cityGameObject.GetComponent<CityMapSprite>();
		if (cityMapSprite == null)
		{
			cityMapSprite = cityGameObject.AddComponent<CityMapSprite>();
		}

		cityMapSprite.m_tileId = profile.m_TileId;
		cityMapSprite.Initialize(profile);


		cityGameObject.name = string.Format("CityMap ({0})", profile.m_Id);
		return cityMapSprite;
	}

	public void DeleteCity(int tileId)
	{
		CityMapSprite city = FindCity(tileId);
		if (city != null)
		{
			DeleteCity(city.GetComponent<CityLogic>());
		}
	}

	public void DeleteCity(CityLogic cityLogic)
	{
		if (cityLogic != null)
		{
			Drameren.Tools.Destroy(cityLogic.gameObject);
		}
	}
}
