using Drameren;

/// A mine build or upgrade started or accelerated.
public class MineBuildUpgradeReport : StatisticsReport
{
	public MineBuildUpgradeReport()
	{
	}

	public MineBuildUpgradeReport(long sessionId, long timestamp, int moneyReal, int mineItemId, int mineGroupId, Pay price, int purchasedGoldPrice, bool accelerate)
		: base(accelerate ? MetricType.MineBuildUpgradeAccelerate : MetricType.MineBuildUpgradeStart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = mineItemId;
		m_Data["mine_group_id"] = mineGroupId;
		SetPrice(price, purchasedGoldPrice);
	}
}
