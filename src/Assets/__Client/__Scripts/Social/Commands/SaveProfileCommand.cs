using System;
using System.Collections.Generic;

/// Sends the player's compressed profile (and the public mini profile) to the server.
public class SaveProfileCommand : ServerCommand
{
	private readonly byte[] m_Profile;
	private readonly byte[] m_MiniProfile;
	private readonly bool m_LoadEnabled;
	private int m_Level = -1;
	private int m_Exp = -1;

	public SaveProfileCommand(byte[] profile) : this(profile, null, true)
	{
	}

	public SaveProfileCommand(byte[] profile, byte[] miniProfile, bool loadEnabled)
	{
		m_Profile = profile;
		m_MiniProfile = miniProfile;
		m_LoadEnabled = loadEnabled;
	}

	public bool IgnoreServerTime { get; set; }

	public bool Succeeded { get; private set; }

	public override string CommandName
	{
		get { return "user.save_profile"; }
	}

	public void OverrideStateLevelAndExp(int level, int exp)
	{
		m_Level = level;
		m_Exp = exp;
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		var profileManager = PlayerProfileManager.Instance;
		request["profile"] = Convert.ToBase64String(m_Profile);
		if (m_MiniProfile != null)
			request["mini_profile"] = Convert.ToBase64String(m_MiniProfile);
		request["load_enabled"] = m_LoadEnabled ? 1 : 0;
		request["ignore_server_time"] = IgnoreServerTime ? 1 : 0;
		request["level"] = m_Level >= 0 || profileManager == null ? m_Level : profileManager.PlayerLevel;
		request["exp"] = m_Exp >= 0 || profileManager == null ? m_Exp : profileManager.Experience;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		Succeeded = IsStatusOk(commandResponse);
	}
}
