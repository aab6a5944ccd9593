using System.Linq;

/// <summary>
/// Аренда: арендованный (m_Leasehold) транспорт выдаётся на один контракт и исчезает по его окончании.
/// </summary>
public static class RentUtility
{
	/// <returns>Арендный паровоз (и вагон для поезда), годный для контракта, или null</returns>
	public static RentStockInfo FindRentStock(ContractItem contractItem)
	{
		if (contractItem == null)
			return null;
		var items = PrefabData<ItemManager>.Instance;
		foreach (var transportItem in items.GetItems<TransportItem>(false).Where(t => t.m_Leasehold
			&& t.m_transportType == (TransportType)contractItem.m_transportType && contractItem.m_transportIds.Contains(t.m_itemId)))
		{
			if (transportItem.m_transportType != TransportType.Train)
				return new RentStockInfo(transportItem, null);
			var wagonItem = items.GetItems<WagonItem>(false).FirstOrDefault(w => w.m_Leasehold && !w.m_isTender
				&& contractItem.m_wagonIds.Contains(w.m_itemId) && transportItem.m_wagonIds.Contains(w.m_itemId));
			if (wagonItem != null)
				return new RentStockInfo(transportItem, wagonItem);
		}
		return null;
	}
}
