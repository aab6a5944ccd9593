using System.Collections.Generic;
using System.Linq;
using Drameren;

/// A statistics event: its values are kept as the JSON object that is stored and sent to the metric server.
public abstract class StatisticsReport
{
	protected Dictionary<string, object> m_Data = new Dictionary<string, object>();

	protected StatisticsReport()
	{
	}

	protected StatisticsReport(MetricType type, long sessionId, long timestamp, int moneyReal)
	{
		m_Data["metric_type"] = (int) type;
		m_Data["session_id"] = sessionId;
		m_Data["ts"] = timestamp;
		m_Data["money_real"] = moneyReal;
	}

	public MetricType Type
	{
		get { return (MetricType) m_Data.GetInt("metric_type"); }
	}

	public Dictionary<string, object> Data
	{
		get { return m_Data; }
	}

	public bool Restore(Dictionary<string, object> data)
	{
		m_Data = data;
		return data.ContainsKey("ts");
	}

	protected void SetPrice(Pay price, int purchasedGoldPrice)
	{
		m_Data["price_silver"] = price.m_GameMoney;
		m_Data["price_gold"] = price.m_RealMoney;
		m_Data["purchased_gold"] = purchasedGoldPrice;
		if (price.m_Items != null)
			m_Data["price_items"] = price.m_Items.Select(arg => (object) new Dictionary<string, object> { { "item_id", arg.m_ItemId }, { "amount", arg.m_Amount } }).ToList();
	}

	public override string ToString()
	{
		return GetType().Name + " " + MiniJSON.Json.Serialize(m_Data);
	}
}
