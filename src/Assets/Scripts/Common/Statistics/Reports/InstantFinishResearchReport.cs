using Drameren;

/// A research finished for gold.
public class InstantFinishResearchReport : StatisticsReport
{
	public InstantFinishResearchReport()
	{
	}

	public InstantFinishResearchReport(int researchItemId, long sessionId, long timestamp, int moneyReal, Pay price, int purchasedGoldPrice)
		: base(MetricType.InstantFinishResearch, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = researchItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
