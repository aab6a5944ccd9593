using Drameren;

/// A contract started.
public class ContractStartStatisticsReport : StatisticsReport
{
	public ContractStartStatisticsReport()
	{
	}

	public ContractStartStatisticsReport(long sessionId, long timestamp, int moneyReal, int contractItemId, Pay price, int purchasedGoldPrice)
		: base(MetricType.ContractStart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = contractItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
