using System;
using System.Collections.Generic;
using UnityEngine;

/// Confirms the rewards taken so far and gets the rewards the server holds for the player.
public class ServerPendingRewardCommand : ServerCommand
{
	public ServerPendingRewardCommand(List<long> acceptedRewardIds)
	{
		AcceptedRewardIds = acceptedRewardIds;
	}

	public List<long> AcceptedRewardIds { get; private set; }

	public bool Succeded { get; private set; }

	public List<ServerPendingReward> PendingRewards { get; private set; }

	public override string CommandName
	{
		get { return "user.pending_rewards"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["accepted_ids"] = AcceptedRewardIds;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		if (!IsStatusOk(commandResponse))
			return;
		PendingRewards = new List<ServerPendingReward>();
		foreach (var rawReward in commandResponse.GetList("rewards"))
		{
			try
			{
				PendingRewards.Add(ServerPendingRewardParser.Parse((Dictionary<string, object>) rawReward));
			}
			catch (Exception exc)
			{
				Debug.LogException(exc);
			}
		}
		Succeded = true;
	}
}
