/// How a video offer ended (0 aborted, 1 watched, 2 error).
public class VideoOfferReport : StatisticsReport
{
	public VideoOfferReport()
	{
	}

	public VideoOfferReport(long sessionId, long timestamp, int moneyReal, int offerId, int resultId)
		: base(MetricType.VideoOffer, sessionId, timestamp, moneyReal)
	{
		m_Data["offer_id"] = offerId;
		m_Data["result"] = resultId;
	}
}
