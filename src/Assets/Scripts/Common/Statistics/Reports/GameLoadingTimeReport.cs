/// How long the game took to load.
public class GameLoadingTimeReport : StatisticsReport
{
	public GameLoadingTimeReport()
	{
	}

	public GameLoadingTimeReport(long sessionId, long timestamp, int moneyReal, float loadingTimeInSeconds)
		: base(MetricType.GameLoadingTime, sessionId, timestamp, moneyReal)
	{
		m_Data["loading_time"] = loadingTimeInSeconds;
	}
}
