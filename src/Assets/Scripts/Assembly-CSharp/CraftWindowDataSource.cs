using System.Collections.Generic;
using System.Linq;

// What each section of the craft window offers: the recipes, and the engines and wagons to assemble or buy.
public static class CraftWindowDataSource
{
	public static List<BaseItem> GetItems(UICraftWindow.WindowSection section)
	{
		ItemManager items = PrefabData<ItemManager>.Instance;
		switch (section)
		{
			case UICraftWindow.WindowSection.Recipe:
				return items.GetItems<RecipeItem>(true).Cast<BaseItem>().ToList();
			case UICraftWindow.WindowSection.Wagon:
				return items.GetItems<WagonItem>(true).Where(w => !w.m_isTender && !w.m_Leasehold && !w.m_ShopHide).Cast<BaseItem>().ToList();
			default:
				TransportType type = section == UICraftWindow.WindowSection.Water ? TransportType.Water : section == UICraftWindow.WindowSection.Air ? TransportType.Air : TransportType.Train;
				return items.GetItems<TransportItem>(true).Where(t => t.m_transportType == type && !t.m_Leasehold && !t.m_ShopHide).Cast<BaseItem>().ToList();
		}
	}
}
