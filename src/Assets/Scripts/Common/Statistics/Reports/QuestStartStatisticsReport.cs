/// A quest started.
public class QuestStartStatisticsReport : StatisticsReport
{
	public QuestStartStatisticsReport()
	{
	}

	public QuestStartStatisticsReport(long sessionId, long timestamp, int moneyReal, int questItemId)
		: base(MetricType.QuestStart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = questItemId;
	}
}
