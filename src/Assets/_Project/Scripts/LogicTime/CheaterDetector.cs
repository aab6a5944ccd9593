using Drameren;

/// Finds device clock cheating: the device time running ahead of the server time, or the clock turned back.
public class CheaterDetector
{
	private const long CHEAT_THRESHOLD_SECONDS = 3600;

	private long m_ServerTime;
	private long m_LocalTime;
	private long m_TotalCheatTime;

	/// Seconds the device clock ran ahead of the server clock at the last server time (0 before one is known).
	public long DeltaTime
	{
		get { return m_ServerTime > 0 ? m_LocalTime - m_ServerTime : 0; }
	}

	/// Seconds of device clock moves found as cheating, in all.
	public long TotalCheatTime
	{
		get { return m_TotalCheatTime; }
	}

	public CheaterDetectorSave Store()
	{
		return new CheaterDetectorSave(m_ServerTime, m_LocalTime, m_TotalCheatTime);
	}

	public void Restore(CheaterDetectorSave save)
	{
		m_ServerTime = save.m_ServerTime;
		m_LocalTime = save.m_LocalTime;
		m_TotalCheatTime = save.m_TotalCheatTime;
	}

	public void Reset()
	{
		m_ServerTime = 0;
		m_LocalTime = 0;
		m_TotalCheatTime = 0;
	}

	public void HandleServerTimeChange(long serverTime)
	{
		long localTime = Tools.GetUnixTimeInSeconds();
		long aheadSeconds = (localTime - m_LocalTime) - (serverTime - m_ServerTime);
		if (m_ServerTime > 0 && aheadSeconds > CHEAT_THRESHOLD_SECONDS)
		{
			m_TotalCheatTime += aheadSeconds;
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
			m_TotalCheatTime -= elapsedSeconds;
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
