/// Транспорт, который можно арендовать на один контракт
public class RentStockInfo
{
	public TransportItem TransportItem { get; private set; }

	public WagonItem WagonItem { get; private set; }

	public RentStockInfo(TransportItem transportItem, WagonItem wagonItem)
	{
		TransportItem = transportItem;
		WagonItem = wagonItem;
	}
}
