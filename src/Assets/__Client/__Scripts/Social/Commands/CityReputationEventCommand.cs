/*
 * Sends server.city_reputation_event and records in Succeeded only whether the answer carried
 * status 100. Any exception while reading the answer is logged, and Succeeded is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CityReputationEventCommand : ServerCommand
{
	public bool Succeeded { get; private set; }

	public long m_FinishEventTime;

	public CityReputationEventCommand()
	{
	}

	#region ServerCommand

	public override string CommandName
	{
		get { return "server.city_reputation_event"; }
	}

	#region Answer

	protected override void OnRequestFailed()
	{
		Succeeded = false;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		try
		{


			Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!22");

			var status = (Convert.ToInt32(commandResponse["status"]));

			// A missing status key and a status other than 100 both end in the catch block.
			if (status != 100)
				throw new Exception(String.Format("Invalid status={0}", status));

			Succeeded = true;
		}
		catch (Exception exc)
		{
			Succeeded = false;
			Debug.LogException(exc);
		}
	}

	#endregion

	#endregion
}
