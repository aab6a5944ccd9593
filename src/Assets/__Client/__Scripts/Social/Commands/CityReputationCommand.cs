/*
 * Sends the server.city_reputation command and turns its answer into a list of CityReputation
 * entries plus a LeftTime value. If the request fails or the answer cannot be read,
 * CityReputations becomes an empty list, LeftTime is 0 and Succeeded is false, so after either
 * callback the list is never null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CityReputationCommand : ServerCommand
{
	public bool Succeeded { get; private set; }
	public int LeftTime { get; private set; }

	public List<CityReputation> CityReputations { get; private set; }

	#region ServerCommand

	public override string CommandName
	{
		get { return "server.city_reputation"; }
	}

	#region Answer

	protected override void OnRequestFailed()
	{
		CityReputations = new List<CityReputation>();
		LeftTime = 0;
		Succeeded = false;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		try
		{
			var status = (Convert.ToInt32(commandResponse["status"]));

			// Any status other than 100 throws here and is handled by the catch below.
			if (status != 100)
				throw new Exception(String.Format("Invalid status={0}", status));

			var dataArray = (List<object>) commandResponse["data"];

			var cityReputations = new List<CityReputation>();
			foreach (var rawCityReputation in dataArray)
			{
				var dict = (Dictionary<string, object>) rawCityReputation;

				var reputation = new CityReputation();
				reputation.CityItemId = Convert.ToInt32(dict["city_item_id"]);
				reputation.ResourceId = Convert.ToInt32(dict["resource_item_id"]);
				reputation.Amount = Convert.ToInt32(dict["coeff"]);

				cityReputations.Add(reputation);
			}

			// The list is assigned only after every entry has parsed, so a bad entry never leaves
			// a partly filled list behind.
			CityReputations = cityReputations;

			LeftTime = Convert.ToInt32(commandResponse["left_time"]);
			Succeeded = true;
		}
		catch (Exception exc)
		{
			CityReputations = new List<CityReputation>();
			LeftTime = 0;
			Succeeded = false;

			Debug.LogException(exc);
		}
	}

	#endregion

	#endregion
}
