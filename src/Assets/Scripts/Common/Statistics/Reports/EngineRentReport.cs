using Drameren;

/// An engine rented.
public class EngineRentReport : StatisticsReport
{
	public EngineRentReport()
	{
	}

	public EngineRentReport(long sessionId, long timestamp, int moneyReal, int transportItemId, Pay price, int purchasedGoldPrice)
		: base(MetricType.EngineRent, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = transportItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
