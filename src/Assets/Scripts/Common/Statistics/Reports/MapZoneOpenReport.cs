using Drameren;

/// A map zone opened.
public class MapZoneOpenReport : StatisticsReport
{
	public MapZoneOpenReport()
	{
	}

	public MapZoneOpenReport(long sessionId, long timestamp, int moneyReal, int zoneItemId, Pay price, int purchasedGoldPrice)
		: base(MetricType.MapZoneOpen, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = zoneItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
