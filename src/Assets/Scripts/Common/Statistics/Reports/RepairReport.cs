using Drameren;

/// A repair started or accelerated.
public class RepairReport : StatisticsReport
{
	public RepairReport()
	{
	}

	public RepairReport(long sessionId, long timestamp, int moneyReal, int transportItemId, Pay price, int purchasedGoldPrice, bool accelerate)
		: base(accelerate ? MetricType.RepaitAccelerate : MetricType.RepairStart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = transportItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
