using Drameren;

/// An engine upgrade started or accelerated.
public class EngineUpgradeReport : StatisticsReport
{
	public EngineUpgradeReport()
	{
	}

	public EngineUpgradeReport(long sessionId, long timestamp, int moneyReal, int transportItemId, Pay price, int purchasedGoldPrice, bool accelerate)
		: base(accelerate ? MetricType.EngineUpgradeAccelerate : MetricType.EngineUpgradeStart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = transportItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
