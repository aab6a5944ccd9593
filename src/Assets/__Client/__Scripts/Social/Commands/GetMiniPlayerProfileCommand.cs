using System;
using System.Collections.Generic;

/// Gets another player's public mini profile (compressed JSON, base64 in the answer).
public class GetMiniPlayerProfileCommand : ServerCommand
{
	private readonly string m_PlayerUserId;

	public GetMiniPlayerProfileCommand(string playerUserId)
	{
		m_PlayerUserId = playerUserId;
	}

	public bool ProfileRecieved { get; private set; }

	public byte[] CompressedProfile { get; private set; }

	public override string CommandName
	{
		get { return "user.get_mini_profile"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["player_user_id"] = m_PlayerUserId;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		string profile = commandResponse.GetString("profile", null);
		if (IsStatusOk(commandResponse) && !string.IsNullOrEmpty(profile))
		{
			CompressedProfile = Convert.FromBase64String(profile);
			ProfileRecieved = true;
		}
	}
}
