using Drameren;

/// A purchase in the game's shop.
public class ShopPurchaseStatisticsReport : StatisticsReport
{
	public ShopPurchaseStatisticsReport()
	{
	}

	public ShopPurchaseStatisticsReport(long sessionId, long timestamp, int moneyReal, string productId, string productName, string purchaseType, int quantity, Pay price, int purchasedGoldPrice)
		: base(MetricType.ShopPurchase, sessionId, timestamp, moneyReal)
	{
		m_Data["product_id"] = productId;
		m_Data["product_name"] = productName;
		m_Data["purchase_type"] = purchaseType;
		m_Data["quantity"] = quantity;
		SetPrice(price, purchasedGoldPrice);
	}
}
