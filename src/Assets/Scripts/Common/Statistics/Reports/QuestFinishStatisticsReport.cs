/// A quest finished.
public class QuestFinishStatisticsReport : StatisticsReport
{
	public QuestFinishStatisticsReport()
	{
	}

	public QuestFinishStatisticsReport(long sessionId, long timestamp, int moneyReal, int questItemId)
		: base(MetricType.QuestFinish, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = questItemId;
	}
}
