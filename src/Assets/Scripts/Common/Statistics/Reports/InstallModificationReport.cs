using Drameren;

/// An engine modification installed.
public class InstallModificationReport : StatisticsReport
{
	public InstallModificationReport()
	{
	}

	public InstallModificationReport(int modificationItemId, int engineItemId, int modificationLevel, long sessionId, long timestamp, int moneyReal, Pay price, int purchasedGoldPrice)
		: base(MetricType.InstallModification, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = modificationItemId;
		m_Data["engine_item_id"] = engineItemId;
		m_Data["level"] = modificationLevel;
		SetPrice(price, purchasedGoldPrice);
	}
}
