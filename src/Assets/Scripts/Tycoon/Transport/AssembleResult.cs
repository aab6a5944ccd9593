using System.Collections.Generic;
using Drameren;

/// Итог сборки транспорта из деталей
public class AssembleResult
{
	public BaseItem Item { get; private set; }
	public Pay Price { get; private set; }
	public List<IInventoryItem> Objects { get; private set; }

	public AssembleResult(BaseItem item, Pay price, List<IInventoryItem> objects)
	{
		Item = item;
		Price = price;
		Objects = objects;
	}
}
