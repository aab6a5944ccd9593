/*
 * Holds a read-only view of another player's public profile: name, social network id and type,
 * level, and lists of resource productivity, transport and cities. A profile copied from an
 * existing one is ready at once. A profile made from a name and id becomes ready only after
 * SyncWithMiniProfile, which queues a server command. When that command completes, the returned
 * data is decompressed and parsed from JSON. GetCompressedProfile writes the same keys
 * RestoreProfileData reads, and each sync ends in OnUpdateSuccess or OnUpdateFail.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class RemotePlayerProfile : IPlayerProfilePublic
{
	public event Action OnUpdateSuccess;

	public event Action OnUpdateFail;

	List<IResourceProductivity> m_ResourceProductivities = new List<IResourceProductivity>();

	List<PlayerProfileCityInfo> m_CityInfos = new List<PlayerProfileCityInfo>();

	List<PlayerProfileTransportInfo> m_TransportInfos = new List<PlayerProfileTransportInfo>();

	public bool ProfileIsReady { get; private set; }

	public bool ShowFacebookConnectButton
	{
		get
		{
			return false;
		}
	}

	public string PlayerName { get; private set; }

	public string SocialNetworkUserId { get; private set; }

	public int PlayerLevel { get; private set; }

	public SocialNetworkType SocialNetworkType { get; private set; }

	public RemotePlayerProfile(IPlayerProfilePublic otherPlayerProfile)
	{
		PlayerName = otherPlayerProfile.PlayerName;
		SocialNetworkUserId = otherPlayerProfile.SocialNetworkUserId;
		PlayerLevel = otherPlayerProfile.PlayerLevel;
		SocialNetworkType = otherPlayerProfile.SocialNetworkType;
		ProfileIsReady = true;
		// Each entry is rebuilt from the values read now, so the copy keeps a snapshot of the
		// source profile.
		IEnumerable<IResourceProductivity> resourceProductivities = otherPlayerProfile.GetResourceProductivities();
		foreach (IResourceProductivity item in resourceProductivities)
		{
			m_ResourceProductivities.Add(new RemoteResourceProductivity(item.GetProductivity(), item.GetTrend(), item.ResourceId, item.GetBuildingAmount()));
		}
		IEnumerable<PlayerProfileTransportInfo> transport = otherPlayerProfile.GetTransport();
		foreach (PlayerProfileTransportInfo item2 in transport)
		{
			m_TransportInfos.Add(new PlayerProfileTransportInfo(item2.TransportItemId, item2.Amount, item2.Level));
		}
		IEnumerable<PlayerProfileCityInfo> cities = otherPlayerProfile.GetCities();
		foreach (PlayerProfileCityInfo item3 in cities)
		{
			m_CityInfos.Add(new PlayerProfileCityInfo(item3.CityItemId, item3.CityLevel, item3.QuarterAmount, item3.IsBuilded));
		}
	}

	public RemotePlayerProfile(string playerName, string socialNetworkUserId, SocialNetworkType socialNetworkType)
	{
		PlayerName = playerName;
		PlayerLevel = 0;
		// Not ready, and at level 0, until a sync succeeds.
		ProfileIsReady = false;
		SocialNetworkUserId = socialNetworkUserId;
		SocialNetworkType = socialNetworkType;
	}

	public void SyncWithMiniProfile(string playerUserId)
	{
		GetMiniPlayerProfileCommand getMiniPlayerProfileCommand = new GetMiniPlayerProfileCommand(playerUserId);
		getMiniPlayerProfileCommand.Completed += OnGetMiniProfileCommandCompleted;
		// The result arrives through the queued command's Completed event, not on return.
		ServerCommandTransport.Instance.EnqueueCommand(getMiniPlayerProfileCommand);
	}

	private void OnGetMiniProfileCommandCompleted(ServerCommand sender)
	{
		GetMiniPlayerProfileCommand getMiniPlayerProfileCommand = sender as GetMiniPlayerProfileCommand;
		bool flag = false;
		if (getMiniPlayerProfileCommand.ProfileRecieved)
		{
			string data = DeflateStringCompression.Decompress(getMiniPlayerProfileCommand.CompressedProfile);
			Dictionary<string, object> data2 = (Dictionary<string, object>)Json.Deserialize(data);
			if (RestoreProfileData(data2))
			{
				flag = true;
			}
		}
		// ProfileIsReady is only set true here and never cleared, so a failed later sync leaves an
		// earlier loaded profile readable while still raising OnUpdateFail.
		if (flag)
		{
			ProfileIsReady = true;
			if (this.OnUpdateSuccess != null)
			{
				this.OnUpdateSuccess();
			}
		}
		else if (this.OnUpdateFail != null)
		{
			this.OnUpdateFail();
		}
	}

	/// <summary>
	/// Logs and returns false when a required key is missing or a value cannot be converted. Scalar
	/// fields are assigned as they are read, but the three lists are replaced only after every
	/// entry parses. A failure can therefore leave a new name or level next to the previous lists.
	/// </summary>
	private bool RestoreProfileData(Dictionary<string, object> data)
	{
		bool result = false;
		try
		{
			PlayerName = Convert.ToString(data["player_name"]);
			SocialNetworkUserId = Convert.ToString(data["facebook_id"]);
			PlayerLevel = Convert.ToInt32(data["player_level"]);
			SocialNetworkType = (SocialNetworkType)Convert.ToInt32(data["social_network_type"]);
			List<IResourceProductivity> list = new List<IResourceProductivity>();
			// Convert.ToInt32 accepts whichever boxed numeric type the JSON parser produced, such
			// as long or double.
			List<object> list2 = data.GetList("resource_productivity");
			foreach (object item in list2)
			{
				Dictionary<string, object> dictionary = item as Dictionary<string, object>;
				int iD = Convert.ToInt32(dictionary["resource_id"]);
				int productivity = Convert.ToInt32(dictionary["productivity"]);
				Trend trend = (Trend)Convert.ToInt32(dictionary["trend"]);
				int productionAmount = Convert.ToInt32(dictionary["production_amount"]);
				list.Add(new RemoteResourceProductivity(productivity, trend, iD, productionAmount));
			}
			List<PlayerProfileTransportInfo> list3 = new List<PlayerProfileTransportInfo>();
			List<object> list4 = data.GetList("transport");
			foreach (object item2 in list4)
			{
				Dictionary<string, object> dictionary2 = item2 as Dictionary<string, object>;
				int iD2 = Convert.ToInt32(dictionary2["transport_id"]);
				int num = Convert.ToInt32(dictionary2["amount"]);
				int @int = dictionary2.GetInt("level");
				list3.Add(new PlayerProfileTransportInfo(iD2, num, @int));
			}
			List<PlayerProfileCityInfo> list5 = new List<PlayerProfileCityInfo>();
			List<object> list6 = data.GetList("cities");
			foreach (object item3 in list6)
			{
				Dictionary<string, object> dictionary3 = item3 as Dictionary<string, object>;
				int cityId = Convert.ToInt32(dictionary3["city_item_id"]);
				int cityLevel = Convert.ToInt32(dictionary3["city_level"]);
				// Stored as 0 or 1; any nonzero value reads as built.
				bool isBuilded = Convert.ToInt32(dictionary3["is_builded"]) != 0;
				int quarterAmount = Convert.ToInt32(dictionary3["quarter_amount"]);
				list5.Add(new PlayerProfileCityInfo(cityId, cityLevel, quarterAmount, isBuilded));
			}
			m_ResourceProductivities = list;
			m_TransportInfos = list3;
			m_CityInfos = list5;
			result = true;
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			result = false;
		}
		return result;
	}

	public IEnumerable<IResourceProductivity> GetResourceProductivities()
	{
		// The internal lists are returned directly, not copied.
		return m_ResourceProductivities;
	}

	public IEnumerable<PlayerProfileTransportInfo> GetTransport()
	{
		return m_TransportInfos;
	}

	public IEnumerable<PlayerProfileCityInfo> GetCities()
	{
		return m_CityInfos;
	}

	public byte[] GetCompressedProfile()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["player_name"] = PlayerName;
		dictionary["facebook_id"] = SocialNetworkUserId;
		dictionary["player_level"] = PlayerLevel;
		// The enum is written as its integer value, matching the cast back in RestoreProfileData.
		dictionary["social_network_type"] = (int)SocialNetworkType;
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		foreach (IResourceProductivity resourceProductivity in m_ResourceProductivities)
		{
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
			dictionary2["resource_id"] = resourceProductivity.ResourceId;
			dictionary2["productivity"] = resourceProductivity.GetProductivity();
			dictionary2["trend"] = (int)resourceProductivity.GetTrend();
			// Building amount goes under production_amount, which RestoreProfileData passes back
			// as the constructor's fourth argument.
			dictionary2["production_amount"] = resourceProductivity.GetBuildingAmount();
			list.Add(dictionary2);
		}
		List<Dictionary<string, object>> list2 = new List<Dictionary<string, object>>();
		foreach (PlayerProfileTransportInfo transportInfo in m_TransportInfos)
		{
			Dictionary<string, object> dictionary3 = new Dictionary<string, object>();
			dictionary3["transport_id"] = transportInfo.TransportItemId;
			dictionary3["amount"] = transportInfo.Amount;
			dictionary3["level"] = transportInfo.Level;
			list2.Add(dictionary3);
		}
		List<Dictionary<string, object>> list3 = new List<Dictionary<string, object>>();
		foreach (PlayerProfileCityInfo cityInfo in m_CityInfos)
		{
			Dictionary<string, object> dictionary4 = new Dictionary<string, object>();
			dictionary4["city_item_id"] = cityInfo.CityItemId;
			dictionary4["city_level"] = cityInfo.CityLevel;
			dictionary4["is_builded"] = ((!cityInfo.IsBuilded) ? 0 : 1);
			dictionary4["quarter_amount"] = cityInfo.QuarterAmount;
			list3.Add(dictionary4);
		}
		dictionary["resource_productivity"] = list;
		dictionary["transport"] = list2;
		dictionary["cities"] = list3;
		// Compressed with the same DeflateStringCompression whose Decompress reads a synced
		// profile.
		string s = Json.Serialize(dictionary);
		byte[] result = DeflateStringCompression.Compress(s);
		return result;
	}
}
