using Drameren;

/// A mine administrator bought.
public class MineAdministratorPurchaseReport : StatisticsReport
{
	public MineAdministratorPurchaseReport()
	{
	}

	public MineAdministratorPurchaseReport(long sessionId, long timestamp, int moneyReal, int administratorItemId, int mineGroupId, Pay price, int purchasedGoldPrice)
		: base(MetricType.MineAdministratorPurchase, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = administratorItemId;
		m_Data["mine_group_id"] = mineGroupId;
		SetPrice(price, purchasedGoldPrice);
	}
}
