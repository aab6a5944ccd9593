using Drameren;

/// City reputation bought.
public class ReputationPurchaseReport : StatisticsReport
{
	public ReputationPurchaseReport()
	{
	}

	public ReputationPurchaseReport(long sessionId, long timestamp, int moneyReal, int cityItemId, Pay price, int purchasedGoldPrice)
		: base(MetricType.ReputationPurchase, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = cityItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
