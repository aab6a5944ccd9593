/// Where the player tried an in-app purchase.
public class InAppPurchaseContextStatisticsReport : StatisticsReport
{
	public InAppPurchaseContextStatisticsReport()
	{
	}

	public InAppPurchaseContextStatisticsReport(long sessionId, long timestamp, int moneyReal, string productId, string context)
		: base(MetricType.InAppPurchaseContext, sessionId, timestamp, moneyReal)
	{
		m_Data["product_id"] = productId;
		m_Data["context"] = context;
	}
}
