using Drameren;

/// A research started.
public class StartResearchReport : StatisticsReport
{
	public StartResearchReport()
	{
	}

	public StartResearchReport(int researchItemId, long sessionId, long timestamp, int moneyReal, Pay price, int purchasedGoldPrice)
		: base(MetricType.StartResearch, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = researchItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
