/// A location won or lost.
public class LocationCompleteStatisticsReport : StatisticsReport
{
	public LocationCompleteStatisticsReport()
	{
	}

	public LocationCompleteStatisticsReport(long sessionId, long timestamp, int moneyReal, int locationItemId, bool victory)
		: base(MetricType.LocationComplete, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = locationItemId;
		m_Data["victory"] = victory ? 1 : 0;
	}
}
