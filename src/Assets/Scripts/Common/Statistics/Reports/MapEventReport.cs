using Drameren;

/// A map event started or failed.
public class MapEventReport : StatisticsReport
{
	public MapEventReport()
	{
	}

	public MapEventReport(long sessionId, long timestamp, int moneyReal, int mapEventItemId, Pay price, int purchasedGoldPrice, bool failure)
		: base(failure ? MetricType.MapEventFail : MetricType.MapEventStart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = mapEventItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
