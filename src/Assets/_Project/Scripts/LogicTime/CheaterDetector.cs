using Drameren;

/// Finds device clock cheating: the device time running ahead of the server time, or the clock turned back.
public class CheaterDetector
{
	private const long CHEAT_THRESHOLD_SECONDS = 3600;

	private long m_ServerTime;
	private long m_LocalTime;

	public CheaterDetectorSave Store()
	{
		return new CheaterDetectorSave(m_ServerTime, m_LocalTime);
	}

	public void Restore(CheaterDetectorSave save)
	{
		m_ServerTime = save.m_ServerTime;
		m_LocalTime = save.m_LocalTime;
	}

	public void Reset()
	{
		m_ServerTime = 0;
		m_LocalTime = 0;
	}

	public void HandleServerTimeChange(long serverTime)
	{
		long localTime = Tools.GetUnixTimeInSeconds();
		if (m_ServerTime > 0 && (localTime - m_LocalTime) - (serverTime - m_ServerTime) > CHEAT_THRESHOLD_SECONDS)
		{
			MarkCheater();
		}
		m_ServerTime = serverTime;
		m_LocalTime = localTime;
	}

	/// elapsedSeconds: device time passed while the game was away; negative when the clock was turned back.
	public void HandleSuspendExit(long elapsedSeconds)
	{
		if (elapsedSeconds < -CHEAT_THRESHOLD_SECONDS)
		{
			MarkCheater();
		}
	}

	private static void MarkCheater()
	{
		PlayerProfileManager profile = PlayerProfileManager.Instance;
		if (profile != null && profile.CheaterState == PlayerProfileManager.CheaterStatus.None)
		{
			profile.CheaterState = PlayerProfileManager.CheaterStatus.Cheater;
		}
	}
}
