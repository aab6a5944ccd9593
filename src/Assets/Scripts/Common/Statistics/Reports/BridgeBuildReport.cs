using Drameren;

/// A bridge build started or accelerated.
public class BridgeBuildReport : StatisticsReport
{
	public BridgeBuildReport()
	{
	}

	public BridgeBuildReport(long sessionId, long timestamp, int moneyReal, int bridgeItemId, Pay price, int purchasedGoldPrice, bool accelerate)
		: base(accelerate ? MetricType.BridgeBuildAccelerate : MetricType.BridgeBuildStart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = bridgeItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
