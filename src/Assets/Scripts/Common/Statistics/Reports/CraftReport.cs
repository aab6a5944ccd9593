using Drameren;

/// An item crafted.
public class CraftReport : StatisticsReport
{
	public CraftReport()
	{
	}

	public CraftReport(int craftedItemId, long sessionId, long timestamp, int moneyReal, Pay price, int purchasedGoldPrice)
		: base(MetricType.Craft, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = craftedItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
