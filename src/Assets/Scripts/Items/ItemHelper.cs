using System;
using System.Linq;

/// <summary>
/// Where the player gets an item: the craft window section that makes it, or the shop section that sells it.
/// </summary>
public static class ItemHelper
{
    public static bool GetCraftSection(BaseItem item, out UICraftWindow.WindowSection section)
    {
        section = UICraftWindow.WindowSection.Train;
        if (item is RecipeItem || item is RecipeIngredientItem)
        {
            section = UICraftWindow.WindowSection.Recipe;
            return item is RecipeItem || PrefabData<ItemManager>.Instance.GetItems<RecipeItem>().Any(r => r.ContainsItem(item.m_itemId));
        }
        if (item is WagonItem)
        {
            section = UICraftWindow.WindowSection.Wagon;
            return ((WagonItem)item).IsAssemblable();
        }
        TransportItem engine = item as TransportItem;
        if (engine == null || !engine.IsAssemblable())
        {
            return false;
        }
        section = engine.m_transportType == TransportType.Air ? UICraftWindow.WindowSection.Air
            : engine.m_transportType == TransportType.Water ? UICraftWindow.WindowSection.Water
            : UICraftWindow.WindowSection.Train;
        return true;
    }

    public static bool GetShopSection(BaseItem item, out ShopSection section)
    {
        foreach (ShopSection candidate in Enum.GetValues(typeof(ShopSection)))
        {
            if (UIShopWindow.GetItemsToDisplay(candidate).Any(shown => shown == item || (shown is CrateItem && ((CrateItem)shown).GetContainingItemIds().Contains(item.m_itemId))))
            {
                section = candidate;
                return true;
            }
        }
        section = ShopSection.Resources;
        return false;
    }
}
