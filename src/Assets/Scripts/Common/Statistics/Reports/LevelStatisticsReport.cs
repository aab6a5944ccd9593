/// A new player level, with the money the player has.
public class LevelStatisticsReport : StatisticsReport
{
	public LevelStatisticsReport()
	{
	}

	public LevelStatisticsReport(long sessionId, long timestamp, int moneyReal, int level, int moneyGame, int currentMoneyReal)
		: base(MetricType.LevelUp, sessionId, timestamp, moneyReal)
	{
		m_Data["level"] = level;
		m_Data["money_game"] = moneyGame;
		m_Data["level_money_real"] = currentMoneyReal;
	}
}
