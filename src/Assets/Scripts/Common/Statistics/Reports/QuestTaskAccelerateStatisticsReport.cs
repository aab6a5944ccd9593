using Drameren;

/// A quest task finished for gold.
public class QuestTaskAccelerateStatisticsReport : StatisticsReport
{
	public QuestTaskAccelerateStatisticsReport()
	{
	}

	public QuestTaskAccelerateStatisticsReport(long sessionId, long timestamp, int moneyReal, int questItemId, int taskItemId, Pay price, int purchasedGoldPrice)
		: base(MetricType.QuestTaskAccelerate, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = questItemId;
		m_Data["task_item_id"] = taskItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
