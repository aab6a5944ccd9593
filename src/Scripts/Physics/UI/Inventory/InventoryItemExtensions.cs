using System.Linq;

public static class InventoryItemExtensions
{
    /// <summary>Продать (убрать из владения) один объект: свободный паровоз/вагон или предмет из ячейки</summary>
    /// <returns>true, если продано</returns>
    public static bool Sell(this IInventoryItem item)
    {
        var proxy = item as InventoryItemProxy;
        if (proxy != null)
            return proxy.InventoryItems.Any(i => !i.Occupied && i.Sell());
        if (item is TransportEngine)
            return TransportManager.Instance.DestroyEngine((TransportEngine)item);
        if (item is TransportWagon)
            return TransportManager.Instance.DestroyWagon((TransportWagon)item);
        var slot = item as InventorySlot;
        return slot != null && slot.RemoveItems(1) > 0;
    }
}
