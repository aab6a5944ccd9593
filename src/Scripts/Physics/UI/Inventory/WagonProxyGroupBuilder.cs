/*
 * Turns free wagons into InventoryItemProxy entries, one per pair of wagon definition and
 * durability class. Occupied and broken wagons are left out. Groups keep the order in which their
 * first wagon appeared, and the wagons in each are sorted by damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Группировка вагонов в инвентаре
/// </summary>
public static class WagonProxyGroupBuilder
{
    /// <summary>
    /// For example, wagons A in class 1, B in class 2 and A again in class 1 give two proxies: A
    /// with Amount 2 and B with Amount 1. Empty input returns an empty list.
    /// </summary>
    public static List<InventoryItemProxy> GroupWagonsByItemIdAndDurabilityClass(IEnumerable<TransportWagon> wagons)
    {
        List<GroupInfo> infos = new List<GroupInfo>();

        foreach (TransportWagon wagon in wagons)
        {
            if (wagon.Occupied || wagon.Broken)
            {
                continue;
            }

            WagonItem item = wagon.ItemData;
            int cls = wagon.GetDurabilityClass();

            // The key compares the WagonItem by reference together with the class, using a linear
            // search over the groups found so far.
            GroupInfo info = infos.FirstOrDefault(arg => arg.m_Item == item && arg.m_DurabilityClass == cls);

            if (info == null)
            {
                info = new GroupInfo();
                info.m_Item = item;
                info.m_DurabilityClass = cls;
                infos.Add(info);
            }

            info.m_Wagons.Add(wagon);
        }

        List<InventoryItemProxy> proxies = new List<InventoryItemProxy>(infos.Count);

        foreach (GroupInfo info in infos)
        {
            InventoryItemProxy proxy = new InventoryItemProxy();
            proxy.Amount = 0;
            proxy.Item = info.m_Item;
            proxy.Name = LocMan.GetStr(info.m_Item.m_itemNameKey);
            proxy.Usable = false;
            proxy.Occupied = false;
            proxy.Amount = info.m_Wagons.Count;
            // Sorting by CurrentDamage ascending puts the least damaged wagon first, and that
            // wagon is the one UIInventoryItem reads through FirstOrDefault for the info window
            // and the durability bar.
            proxy.InventoryItems.AddRange(info.m_Wagons.OrderBy(arg => arg.CurrentDamage).Cast<IInventoryItem>());

            proxies.Add(proxy);
        }

        return proxies;
    }

    private class GroupInfo
    {
        public WagonItem m_Item;
        public int m_DurabilityClass;
        public List<TransportWagon> m_Wagons = new List<TransportWagon>();
    }
}
