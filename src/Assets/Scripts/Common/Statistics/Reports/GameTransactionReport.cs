using Drameren;

/// Money or items coming in or going out, with what caused it.
public class GameTransactionReport : StatisticsReport
{
	public GameTransactionReport()
	{
	}

	public GameTransactionReport(long sessionId, long timestamp, int moneyReal, Pay pay, bool isIncome, GameTransactionContextType contextType, int contextItemId)
		: base(MetricType.GameTransaction, sessionId, timestamp, moneyReal)
	{
		SetPrice(pay, 0);
		m_Data["income"] = isIncome ? 1 : 0;
		m_Data["context_type"] = contextType.ToString();
		m_Data["item_id"] = contextItemId;
	}
}
