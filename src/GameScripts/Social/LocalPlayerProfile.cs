/*
 * Exposes the local player's profile through IPlayerProfilePublic. Name, level and social identity
 * are read live from PlayerProfileManager. Resource productivities, transports and cities are
 * captured once in the constructor and returned unchanged afterwards. Transports are grouped by
 * item and level with a count, and cities carry a level and a filled-quarter count. ProfileIsReady
 * is always true, since all of this is built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalPlayerProfile : IPlayerProfilePublic
{
	public event Action OnUpdateSuccess;

	public event Action OnUpdateFail;

	private IEnumerable<PlayerProfileTransportInfo> m_Transports;

	private IEnumerable<IResourceProductivity> m_ResourceProductivities;

	private IEnumerable<PlayerProfileCityInfo> m_Cities;

	public bool ProfileIsReady
	{
		get
		{
			return true;
		}
	}

	public string PlayerName
	{
		get
		{
			return PlayerProfileManager.Instance.UserName;
		}
	}

	public int PlayerLevel
	{
		get
		{
			return PlayerProfileManager.Instance.PlayerLevel;
		}
	}

	public string SocialNetworkUserId
	{
		get
		{
			// A Facebook id takes precedence over the shared id, and the result is the empty
			// string when neither is set. SocialNetworkType checks in the same order, so the two
			// always agree.
			if (!string.IsNullOrEmpty(PlayerProfileManager.Instance.UserFacebookId))
			{
				return PlayerProfileManager.Instance.UserFacebookId;
			}

			if (!string.IsNullOrEmpty(PlayerProfileManager.Instance.SharedUserId))
			{
				return PlayerProfileManager.Instance.SharedUserId;
			}

			return string.Empty;
		}
	}

	public SocialNetworkType SocialNetworkType
	{
		get
		{
			if (!string.IsNullOrEmpty(PlayerProfileManager.Instance.UserFacebookId))
			{
				return SocialNetworkType.Facebook;
			}

			if (!string.IsNullOrEmpty(PlayerProfileManager.Instance.SharedUserId))
			{
				return SocialNetworkType.GooglePlay;
			}

			return SocialNetworkType.None;
		}
	}

	/// <summary>
	/// True only while Facebook is offline on a platform where it is available.
	/// </summary>
	public bool ShowFacebookConnectButton
	{
		get
		{
			return !FacebookManager.Instance.Online && FacebookManager.AVAILABLE_ON_CURRENT_PLATFORM;
		}
	}

	/// <summary>
	/// Each initializer reads from its manager singleton, so those managers must exist before a
	/// profile is built.
	/// </summary>
	public LocalPlayerProfile()
	{
		InitializeResourceProductivity();
		InitializeTransport();
		InitializeCities();
	}

	private void InitializeResourceProductivity()
	{
		m_ResourceProductivities = ResourceProductivityManager.Instance.GetResourceProductivities();
	}

	private void InitializeTransport()
	{
		List<TransportGroupInfo> transportCatalog = new List<TransportGroupInfo>(16);

		// A linear search per engine groups engines by item id and level, in first-seen order. For
		// example, three engines of item 5 at level 1 and one at level 2 give two groups, with
		// counts 3 and 1.
		foreach (TransportEngine engine in TransportManager.Instance.Engines)
		{
			TransportGroupInfo catalogItem = null;

			for (int i = 0; i < transportCatalog.Count; ++i)
			{
				if (transportCatalog[i].m_ItemId == engine.ItemData.m_itemId &&
					transportCatalog[i].m_Level == engine.Modification.Level)
				{
					catalogItem = transportCatalog[i];
					break;
				}
			}

			if (catalogItem == null)
			{
				catalogItem = new TransportGroupInfo();
				catalogItem.m_ItemId = engine.ItemData.m_itemId;
				catalogItem.m_Level = engine.Modification.Level;
				transportCatalog.Add(catalogItem);
			}

			// TransportGroupInfo is a class, so incrementing through catalogItem updates the entry
			// already in the list.
			++catalogItem.m_Count;
		}

		List<PlayerProfileTransportInfo> transports = new List<PlayerProfileTransportInfo>(transportCatalog.Count);

		foreach (TransportGroupInfo catalogItem in transportCatalog)
		{
			PlayerProfileTransportInfo transport = new PlayerProfileTransportInfo(catalogItem.m_ItemId, catalogItem.m_Count, catalogItem.m_Level);
			transports.Add(transport);
		}

		m_Transports = transports;
	}

	private void InitializeCities()
	{
		var cities = new List<PlayerProfileCityInfo>();
		var itemCities = PrefabData<ItemManager>.Instance.GetItems<CityItem>(true);

		foreach (var itemCity in itemCities)
		{
			var cityScreenLogic = CityScreenManager.Instance.GetCity(itemCity.m_itemId);

			// Cities without screen logic are left out of the profile entirely.
			if (cityScreenLogic == null)
				continue;

			var cityInfo = default(PlayerProfileCityInfo);
			if (!cityScreenLogic.CityLogic.IsAvailable)
			{
				// Unavailable cities are still listed, with level 0, no quarters and not built.
				cityInfo = new PlayerProfileCityInfo(itemCity.m_itemId, 0, 0, false);
			}
			else
			{
				// The reported level is m_level plus one, so m_level 0 becomes level 1.
				var cityLevel = cityScreenLogic.m_level + 1;
				// Counts every quarter whose state is anything other than WaitForBuilding.
				var filledQuartersCount =
					cityScreenLogic.Quarters.Where(q => q.State != QuarterState.WaitForBuilding).Count();
				cityInfo = new PlayerProfileCityInfo(itemCity.m_itemId, cityLevel, filledQuartersCount, true);
			}

			cities.Add(cityInfo);
		}
		m_Cities = cities;
	}

	public IEnumerable<IResourceProductivity> GetResourceProductivities()
	{
		return m_ResourceProductivities;
	}

	public IEnumerable<PlayerProfileTransportInfo> GetTransport()
	{
		return m_Transports;
	}

	/// <summary>
	/// Mutable scratch record used only while grouping engines.
	/// </summary>
	private class TransportGroupInfo
	{
		public int m_ItemId;
		public int m_Level;
		public int m_Count;
	}

	
	public IEnumerable<PlayerProfileCityInfo> GetCities()
	{
		return m_Cities;
	}
}
