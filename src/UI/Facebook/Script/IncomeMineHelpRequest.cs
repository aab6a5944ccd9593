using System;
using System.Collections.Generic;
using UnityEngine;

/// A friend's Facebook request asking the player to administer the friend's mine.
public class IncomeMineHelpRequest
{
	public IncomeMineHelpRequest(int mineId, string facebookRequestId, string facebookUserId, string facebookUserName, long createdTime)
	{
		MineId = mineId;
		FacebookRequestId = facebookRequestId;
		FacebookUserId = facebookUserId;
		FacebookUserName = facebookUserName;
		CreatedTime = createdTime;
	}

	public int MineId { get; private set; }

	public string FacebookRequestId { get; private set; }

	public string FacebookUserId { get; private set; }

	public string FacebookUserName { get; private set; }

	public long CreatedTime { get; private set; }

	public static bool TryParse(FacebookAppRequest appRequest, out IncomeMineHelpRequest result)
	{
		result = null;
		try
		{
			if (appRequest == null || string.IsNullOrEmpty(appRequest.Data))
				return false;

			byte[] dataDecoded = Convert.FromBase64String(appRequest.Data);
			var data = MiniJSON.Json.Deserialize(System.Text.Encoding.UTF8.GetString(dataDecoded)) as Dictionary<string, object>;
			if (data == null || Convert.ToString(data["type"]) != "mine")
				return false;

			result = new IncomeMineHelpRequest(Convert.ToInt32(data["mine_id"]), appRequest.Id, appRequest.FromUser.Id,
				appRequest.FromUser.Name, appRequest.GetCreatedTimestamp());
			return true;
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
			return false;
		}
	}

	public bool SimilarTo(IncomeMineHelpRequest other)
	{
		return MineId == other.MineId && FacebookUserId == other.FacebookUserId;
	}
}
