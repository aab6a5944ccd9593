using Drameren;

/// An offer taken.
public class ApplyOfferStatisticsReport : StatisticsReport
{
	public ApplyOfferStatisticsReport()
	{
	}

	public ApplyOfferStatisticsReport(long sessionId, long timestamp, int moneyReal, int offerId, int bankServiceId, Pay price, int purchasedGoldPrice, int itemId)
		: base(MetricType.ApplyOffer, sessionId, timestamp, moneyReal)
	{
		m_Data["offer_id"] = offerId;
		m_Data["bank_service_id"] = bankServiceId;
		m_Data["item_id"] = itemId;
		SetPrice(price, purchasedGoldPrice);
	}
}
