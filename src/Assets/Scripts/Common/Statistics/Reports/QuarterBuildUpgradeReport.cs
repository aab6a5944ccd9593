using Drameren;

/// A quarter build or upgrade started or accelerated.
public class QuarterBuildUpgradeReport : StatisticsReport
{
	public QuarterBuildUpgradeReport()
	{
	}

	public QuarterBuildUpgradeReport(long sessionId, long timestamp, int moneyReal, int cityItemId, int quarterItemId, Pay price, int purchasedGoldPrice, bool accelerate)
		: base(accelerate ? MetricType.QuarterBuildUpgradeAccelerate : MetricType.QuarterBuildUpgradeStart, sessionId, timestamp, moneyReal)
	{
		m_Data["city_item_id"] = cityItemId;
		m_Data["item_id"] = quarterItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
