using System;
using System.Collections.Generic;
using UnityEngine;

/// Gets the weekly reputation event and the leaderboards of the given cities.
public class GetRatingReputationEventCommand : ServerCommand
{
	public List<int> m_SendedCityIDs;
	public List<ReputationEventCityData> m_CityData = new List<ReputationEventCityData>();
	public long m_CurrentWeek;
	public long m_PreviousWeek;
	public long m_StartTime;
	public long m_EndTime;
	public float m_LeftTime;

	public GetRatingReputationEventCommand(List<int> cityIds)
	{
		m_SendedCityIDs = new List<int>(cityIds);
	}

	public bool Succeeded { get; private set; }

	public override string CommandName
	{
		get { return "reputation_event.get_rating"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["city_ids"] = m_SendedCityIDs;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		try
		{
			if (!IsStatusOk(commandResponse))
				return;
			m_CurrentWeek = commandResponse.GetLong("current_week");
			m_PreviousWeek = commandResponse.GetLong("previous_week");
			m_StartTime = commandResponse.GetLong("start_time");
			m_EndTime = commandResponse.GetLong("end_time");
			m_LeftTime = commandResponse.GetFloat("left_time");
			foreach (var rawCity in commandResponse.GetList("cities"))
			{
				var city = new ReputationEventCityData();
				if (city.Restore((Dictionary<string, object>) rawCity))
					m_CityData.Add(city);
			}
			Succeeded = true;
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
			m_CityData.Clear();
		}
	}
}
