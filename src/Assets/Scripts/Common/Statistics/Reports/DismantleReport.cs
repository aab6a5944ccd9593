/// An item dismantled.
public class DismantleReport : StatisticsReport
{
	public DismantleReport()
	{
	}

	public DismantleReport(int dismantledItemId, long sessionId, long timestamp, int moneyReal)
		: base(MetricType.Dismantle, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = dismantledItemId;
	}
}
