using Drameren;

/// A route build started or accelerated.
public class RouteBuildReport : StatisticsReport
{
	public RouteBuildReport()
	{
	}

	public RouteBuildReport(long sessionId, long timestamp, int moneyReal, int routeId, Pay price, int purchasedGoldPrice, bool accelerate)
		: base(accelerate ? MetricType.RouteBuildAccelerate : MetricType.RouteBuild, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = routeId;
		SetPrice(price, purchasedGoldPrice);
	}
}
