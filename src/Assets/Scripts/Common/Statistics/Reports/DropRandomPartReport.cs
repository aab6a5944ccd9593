/// A random part dropped.
public class DropRandomPartReport : StatisticsReport
{
	public DropRandomPartReport()
	{
	}

	public DropRandomPartReport(long sessionId, long timestamp, int moneyReal, int itemId, int quantity)
		: base(MetricType.DropRandomPart, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = itemId;
		m_Data["quantity"] = quantity;
	}
}
