using Drameren;

/// The air contracts refreshed for a price.
public class AirContractRefreshReport : StatisticsReport
{
	public AirContractRefreshReport()
	{
	}

	public AirContractRefreshReport(long sessionId, long timestamp, int moneyReal, Pay price, int purchasedGoldPrice)
		: base(MetricType.AirContractRefresh, sessionId, timestamp, moneyReal)
	{
		SetPrice(price, purchasedGoldPrice);
	}
}
