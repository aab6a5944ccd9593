/*
 * Holds one city's reputation event state, including its top player lists and reward tables, and
 * writes it to and reads it from the string-keyed dictionaries used by IStorable. Each list is
 * stored as a list of per-entry dictionaries built by that entry's own Store. On Restore each list
 * is rebuilt by creating entries and keeping those whose Restore succeeds. Rewards are looked up
 * by placement through inclusive MinLevel to MaxLevel ranges. The player and reward classes below
 * supply the per-entry Store and Restore used here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

[System.Serializable]
public class ReputationEventCityData : IStorable
{
	public int m_CityID = 0;
	public float m_RemainingUpdateTime = 0f;
	public long m_ExpirationTime = 0;
	public List<ReputationEventPlayerData> m_TopDataList = new List<ReputationEventPlayerData>();
	public List<ReputationEventPlayerData> m_TopDataListPastWeek = new List<ReputationEventPlayerData>();
	public List<ReputationEventPlayerData> m_TopFriendsList = new List<ReputationEventPlayerData>();
	public List<ReputationEventRevardData> m_Reward = new List<ReputationEventRevardData>();
	public List<ReputationEventRevardData> m_OldReward = new List<ReputationEventRevardData>();
    /// <summary>
    /// Returns the first reward whose inclusive range holds the place, or null if none does. With
    /// ranges 1–3 and 4–10, place 4 gives the second entry and place 11 gives null. Overlapping
    /// ranges resolve to the earlier entry.
    /// </summary>
    public ReputationEventRevardData GetRewardByPlace(int place)
    {
        return m_Reward.FirstOrDefault(x =>place >= x.m_MinLevel && place <= x.m_MaxLevel);
    }

    public ReputationEventRevardData GetOldRewardByPlace(int place)
    {
        // Same lookup over the previous reward table.
        return m_OldReward.FirstOrDefault(x => place >= x.m_MinLevel && place <= x.m_MaxLevel);
    }

    #region IStorable Members

    public void Store(Dictionary<string, object> gameData)
    {
		// Store uses Add, so gameData must not already hold any of these keys, or an
		// ArgumentException is thrown.
		gameData.Add("CityID", m_CityID);
		gameData.Add("RemainingUpdateTime", m_RemainingUpdateTime);
		gameData.Add("ExpirationTime", m_ExpirationTime);

		List<object> rewardList = new List<object>();
		foreach(ReputationEventRevardData data in m_Reward)
		{
			Dictionary<string, object> dataStored = new Dictionary<string, object>();
			data.Store(dataStored);
			// An entry that stored nothing is left out of the saved list.
			if(dataStored.Count > 0)
			{
				rewardList.Add(dataStored);
			}
		}
		gameData.Add("RewardList", rewardList);

		List<object> oldRewardList = new List<object>();
		foreach(ReputationEventRevardData data in m_OldReward)
		{
			Dictionary<string, object> dataStored = new Dictionary<string, object>();
			data.Store(dataStored);
			if(dataStored.Count > 0)
			{
				oldRewardList.Add(dataStored);
			}
		}
		gameData.Add("OldRewardList", oldRewardList);

		List<object> topDataList = new List<object>();
		foreach(ReputationEventPlayerData data in m_TopDataList)
		{
			Dictionary<string, object> playerDataStored = new Dictionary<string, object>();
			data.Store(playerDataStored);
			if(playerDataStored.Count > 0)
			{
				topDataList.Add(playerDataStored);
			}
		}
		gameData.Add("TopDataList", topDataList);

		List<object> topDataListPastWeek = new List<object>();
		foreach(ReputationEventPlayerData data in m_TopDataListPastWeek)
		{
			Dictionary<string, object> playerDataStored = new Dictionary<string, object>();
			data.Store(playerDataStored);
			if(playerDataStored.Count > 0)
			{
				topDataListPastWeek.Add(playerDataStored);
			}
		}
		gameData.Add("TopDataListPastWeek", topDataListPastWeek);

		List<object> topDataFriendsList = new List<object>();
		foreach(ReputationEventPlayerData data in m_TopFriendsList)
		{
			Dictionary<string, object> playerDataStored = new Dictionary<string, object>();
			data.Store(playerDataStored);
			if(playerDataStored.Count > 0)
			{
				topDataFriendsList.Add(playerDataStored);
			}
		}
		gameData.Add("TopDataFriendsList", topDataFriendsList);
    }
    

    public bool Restore(Dictionary<string, object> gameData)
    {		
		// A null dictionary fails without touching any field.
		if(gameData == null)
		{
			return false;
		}
		
		m_CityID = gameData.GetInt("CityID");
		m_RemainingUpdateTime = gameData.GetFloat("RemainingUpdateTime");
		m_ExpirationTime = gameData.GetLong("ExpirationTime");

		// Restored entries are appended to the current lists, which are not cleared first, so
		// restoring into a filled object keeps the old entries too.
		List<object> oldRewardList = gameData.GetList("OldRewardList");
		// A missing list is skipped. Items that are not dictionaries, or whose Restore returns
		// false, are dropped one by one.
		if(oldRewardList != null)
		{
			foreach(object item in oldRewardList)
			{
				Dictionary<string, object> data = item as Dictionary<string, object>;
				if(data != null)
				{
					ReputationEventRevardData reward = new ReputationEventRevardData();
					if(reward.Restore(data))
					{
						m_OldReward.Add(reward);
					}
				}
			}
		}

		List<object> rewardList = gameData.GetList("RewardList");
		if(rewardList != null)
		{
			foreach(object item in rewardList)
			{
				Dictionary<string, object> data = item as Dictionary<string, object>;
				if(data != null)
				{
					ReputationEventRevardData reward = new ReputationEventRevardData();
					if(reward.Restore(data))
					{
						m_Reward.Add(reward);
					}
				}
			}
		}

		List<object> topDataList = gameData.GetList("TopDataList");
		if(topDataList != null)
		{
			foreach(object item in topDataList)
			{
				Dictionary<string, object> data = item as Dictionary<string, object>;
				if(data != null)
				{
					ReputationEventPlayerData playerData = new ReputationEventPlayerData();
					if(playerData.Restore(data))
					{
						m_TopDataList.Add(playerData);
					}
				}
			}
		}

		List<object> topDataListPastWeek = gameData.GetList("TopDataListPastWeek");
		if(topDataListPastWeek != null)
		{
			foreach(object item in topDataListPastWeek)
			{
				Dictionary<string, object> data = item as Dictionary<string, object>;
				if(data != null)
				{
					ReputationEventPlayerData playerData = new ReputationEventPlayerData();
					if(playerData.Restore(data))
					{
						m_TopDataListPastWeek.Add(playerData);
					}
				}
			}
		}

		List<object> topDataFriendsList = gameData.GetList("TopDataFriendsList");
		if(topDataFriendsList != null)
		{
			foreach(object item in topDataFriendsList)
			{
				Dictionary<string, object> data = item as Dictionary<string, object>;
				if(data != null)
				{
					ReputationEventPlayerData playerData = new ReputationEventPlayerData();
					if(playerData.Restore(data))
					{
						m_TopFriendsList.Add(playerData);
					}
				}
			}
		}

        // Returns true even when some or all of the lists were absent.
        return true;
    }

    #endregion
}

[System.Serializable]
public class ReputationEventPlayerData : IStorable
{
	public string	m_UserID;
	public long		m_Score;
	public int		m_Diff;

	public string	m_SharedUserID;
	public string	m_FacebookUserID;
	public string	m_Nickname;
	public int		m_FromPlatformID;

    #region IStorable Members

    public void Store(Dictionary<string, object> gameData)
    {
		// Every field is written, null strings included, so the dictionary is never empty and the
		// city's Store always keeps this entry. Add throws if any key is already present.
		gameData.Add("UserID", m_UserID);
		gameData.Add("Score", m_Score);
		gameData.Add("Diff", m_Diff);
		gameData.Add("SharedUserID", m_SharedUserID);
		gameData.Add("FacebookUserID", m_FacebookUserID);
		gameData.Add("Nickname", m_Nickname);
		gameData.Add("FromPlatformID", m_FromPlatformID);
    }

    public bool Restore(Dictionary<string, object> gameData)
    {		
		// Null is the only failure. Missing keys take whatever defaults GetString, GetLong and
		// GetInt return.
		if(gameData == null)
		{
			return false;
		}
		
		m_UserID = gameData.GetString("UserID");
		m_Score = gameData.GetLong("Score");
		m_Diff = gameData.GetInt("Diff");
		m_SharedUserID = gameData.GetString("SharedUserID");
		m_FacebookUserID = gameData.GetString("FacebookUserID");
		m_Nickname = gameData.GetString("Nickname");
		m_FromPlatformID = gameData.GetInt("FromPlatformID");

        return true;
    }

    #endregion
}

[System.Serializable]
public class ReputationEventRevardData : IStorable
{
	/// <summary>
	/// m_Place is saved and restored, but placement lookups in the city data use only m_MinLevel
	/// and m_MaxLevel.
	/// </summary>
	public int						m_Place;
	public int						m_CityItemId;
	public int						m_MinLevel;
	public int						m_MaxLevel;
	public int						m_MoneyGame;
	public int						m_MoneyReal;
	public int						m_Exp;
	public Dictionary<int, int>		m_Items = new Dictionary<int, int>();
    #region IStorable Members

    public void Store(Dictionary<string, object> gameData)
    {
		gameData.Add("Place", m_Place);
		// The item id is saved under the key CityID, and Restore reads it back from that same key.
		gameData.Add("CityID", m_CityItemId);
		gameData.Add("MinLevel", m_MinLevel);
		gameData.Add("MaxLevel", m_MaxLevel);
		gameData.Add("MoneyGame", m_MoneyGame);
		gameData.Add("MoneyReal", m_MoneyReal);
		gameData.Add("Exp", m_Exp);
		// The item table is written as a Dictionary<int, int>, while Restore reads it through
		// GetData as a string-keyed dictionary and parses each key and value.
		gameData.Add("Items", m_Items);
	}

    public bool Restore(Dictionary<string, object> gameData)
    {		
		if(gameData == null)
		{
			return false;
		}

		m_Place = gameData.GetInt("Place");
		m_CityItemId = gameData.GetInt("CityID");
		m_MinLevel = gameData.GetInt("MinLevel");
		m_MaxLevel = gameData.GetInt("MaxLevel");
		m_MoneyGame = gameData.GetInt("MoneyGame");
		m_MoneyReal = gameData.GetInt("MoneyReal");
		m_Exp = gameData.GetInt("Exp");
		Dictionary<string, object> dataItems = gameData.GetData("Items");
		if(dataItems != null)
		{
			foreach(KeyValuePair<string, object> pair in dataItems)
			{
				int itemID = 0;
				int count = 0;
				// Pairs whose key or value text does not parse as an int are skipped. For example,
				// key "12" with value 3 adds item 12 with count 3. Add throws on an id already
				// present in m_Items, which is not cleared first.
				if(int.TryParse(pair.Key, out itemID) && int.TryParse(pair.Value.ToString(), out count))
				{
					m_Items.Add(itemID, count);
				}
			}
		}

        return true;
    }

    #endregion
}
