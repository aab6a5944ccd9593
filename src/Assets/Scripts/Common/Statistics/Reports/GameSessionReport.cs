/// A finished game session.
public class GameSessionReport : StatisticsReport
{
	public GameSessionReport()
	{
	}

	public GameSessionReport(long sessionId, long timestamp, int moneyReal, long startTime, long finishTime, long startLevel, long finishLevel, long startSilver, long finishSilver, long startGold, long finishGold, long incomeGold, long incomePurchasedGold,
		long activeTrainsCount, long maxActiveTrainsCount, long totalTrainsCount, long lastWindowDeltaTime)
		: base(MetricType.Session, sessionId, timestamp, moneyReal)
	{
		m_Data["start_time"] = startTime;
		m_Data["finish_time"] = finishTime;
		m_Data["start_level"] = startLevel;
		m_Data["finish_level"] = finishLevel;
		m_Data["start_silver"] = startSilver;
		m_Data["finish_silver"] = finishSilver;
		m_Data["start_gold"] = startGold;
		m_Data["finish_gold"] = finishGold;
		m_Data["income_gold"] = incomeGold;
		m_Data["income_purchased_gold"] = incomePurchasedGold;
		m_Data["active_trains"] = activeTrainsCount;
		m_Data["max_active_trains"] = maxActiveTrainsCount;
		m_Data["total_trains"] = totalTrainsCount;
		m_Data["last_window_delta_time"] = lastWindowDeltaTime;
	}
}
