/// A contract finished.
public class ContractFinishStatisticsReport : StatisticsReport
{
	public ContractFinishStatisticsReport()
	{
	}

	public ContractFinishStatisticsReport(long sessionId, long timestamp, int moneyReal, int contractItemId)
		: base(MetricType.ContractFinish, sessionId, timestamp, moneyReal)
	{
		m_Data["item_id"] = contractItemId;
	}
}
