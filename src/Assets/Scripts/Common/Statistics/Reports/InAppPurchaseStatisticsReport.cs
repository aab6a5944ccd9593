/// A completed store purchase; its price is the bank service's (in US dollars).
public class InAppPurchaseStatisticsReport : StatisticsReport
{
	private const string CURRENCY_CODE = "USD";

	public InAppPurchaseStatisticsReport()
	{
	}

	public InAppPurchaseStatisticsReport(long sessionId, long timestamp, int moneyReal, BillingTransaction transaction, int number)
		: base(0, sessionId, timestamp, moneyReal)
	{
		BankService service = BankManager.Instance != null ? BankManager.Instance.GetServiceByMarketName(transaction.ProductId) : null;
		m_Data["product_id"] = transaction.ProductId;
		m_Data["transaction_id"] = transaction.Id;
		m_Data["price"] = service != null ? service.price : 0f;
		m_Data["currency"] = CURRENCY_CODE;
		m_Data["number"] = number;
	}

	public float ProductPrice
	{
		get { return m_Data.GetFloat("price"); }
	}

	public string CurrencyCode
	{
		get { return m_Data.GetString("currency", CURRENCY_CODE); }
	}

	/// How many purchases the player made before this one.
	public int Number
	{
		get { return m_Data.GetInt("number"); }
	}
}
