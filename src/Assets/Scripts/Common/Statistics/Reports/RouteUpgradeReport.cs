using Drameren;

/// A route upgrade started or accelerated.
public class RouteUpgradeReport : StatisticsReport
{
	public RouteUpgradeReport()
	{
	}

	public RouteUpgradeReport(long sessionId, long timestamp, int moneyReal, int routeId, int level, Pay price, int purchasedGoldPrice, bool accelerate)
		: base(accelerate ? MetricType.RouteUpgradeAccelerate : MetricType.RouteUpgradeStart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = routeId;
		m_Data["level"] = level;
		SetPrice(price, purchasedGoldPrice);
	}
}
