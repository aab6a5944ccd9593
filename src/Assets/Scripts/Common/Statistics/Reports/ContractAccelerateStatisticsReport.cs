using Drameren;

/// A contract finished for gold.
public class ContractAccelerateStatisticsReport : StatisticsReport
{
	public ContractAccelerateStatisticsReport()
	{
	}

	public ContractAccelerateStatisticsReport(long sessionId, long timestamp, int moneyReal, int contractItemId, Pay price, int purchasedGoldPrice)
		: base(MetricType.ContractAccelerate, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = contractItemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
