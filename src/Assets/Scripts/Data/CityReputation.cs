using System;
using System.Collections.Generic;

/// <summary>An amount of reputation in a city (ResourceId: the city's bonus resource, if any).</summary>
[Serializable]
public class CityReputation
{
	public int CityItemId { get; set; }
	public int ResourceId { get; set; }
	public int Amount { get; set; }

	public CityReputation()
	{
	}

	public CityReputation(int cityItemId, int resourceId, int amount)
	{
		CityItemId = cityItemId;
		ResourceId = resourceId;
		Amount = amount;
	}

	public void Store(Dictionary<string, object> gameData)
	{
		gameData["city_id"] = CityItemId;
		gameData["resource_id"] = ResourceId;
		gameData["amount"] = Amount;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		CityItemId = gameData.GetInt("city_id", 0);
		ResourceId = gameData.GetInt("resource_id", 0);
		Amount = gameData.GetInt("amount", 0);
		return CityItemId != 0;
	}
}
