using System;
using System.Collections.Generic;

/// Gets the profile the server keeps for the player (by user id, else by the shared or Facebook account).
public class LoadProfileCommand : ServerCommand
{
	private readonly string m_UserId;

	public LoadProfileCommand(string userId)
	{
		m_UserId = userId;
	}

	public PlayerProfileMetadata Metadata { get; private set; }

	/// The profile's JSON, null when the server has none.
	public Dictionary<string, object> Profile { get; private set; }

	public override string CommandName
	{
		get { return "user.load_profile"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		var profileManager = PlayerProfileManager.Instance;
		request["profile_user_id"] = m_UserId ?? string.Empty;
		request["shared_user_id"] = profileManager != null ? profileManager.SharedUserId : string.Empty;
		request["facebook_user_id"] = profileManager != null ? profileManager.UserFacebookId : string.Empty;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		string profile = commandResponse.GetString("profile", null);
		if (!IsStatusOk(commandResponse) || string.IsNullOrEmpty(profile))
			return;

		Profile = MiniJSON.Json.Deserialize(DeflateStringCompression.Decompress(Convert.FromBase64String(profile))) as Dictionary<string, object>;
		Metadata = new PlayerProfileMetadata
		{
			UserId = commandResponse.GetString("user_id", string.Empty),
			Experience = commandResponse.GetInt("exp"),
			Silver = commandResponse.GetInt("silver"),
			Gold = commandResponse.GetInt("gold"),
			LastChangeTimestamp = commandResponse.GetLong("ts")
		};
	}
}
