/*
 * Turns the given wagons into inventory proxies, one for each group of wagons that share the same
 * item instance and durability class. Each group's key is copied from the first wagon that created
 * it. Groups are ordered by GroupInfo.CompareTo, and the wagons inside each group are ordered by
 * damage in the direction the caller picks.
 */
using System;
using System.Collections.Generic;

public static class TransportWindowWagonGroupBuilder {
    /// <summary>
    /// With damageAscOrderFlag true, the default, the least damaged wagons come first; with false,
    /// the most damaged come first. Empty input gives an empty list.
    /// </summary>
    public static List<InventoryItemProxy> Build(IEnumerable<TransportWagon> wagons, bool damageAscOrderFlag = true) {
        var groups = new List<GroupInfo>(16);
        foreach ( var wagon in wagons ) {
            GroupInfo groupInfo = null;
            for ( int g = 0, glen = groups.Count; g < glen; g++ ) {
                if ( groups[g].IsBelongToGroup(wagon) ) {
                    groupInfo = groups[g];
                    break;
                }
            }

            if ( groupInfo == null ) {
                groupInfo = new GroupInfo(wagon);
                groups.Add(groupInfo);
            }

            groupInfo.m_Wagons.Add(wagon);
        }

        groups.Sort();
        // The comparer is chosen once and used for every group.
        Comparison<TransportWagon> wagonSort;
        if ( damageAscOrderFlag ) {
            wagonSort = CompareWagonsByDamageAsc;
        }
        else {
            wagonSort = CompareWagonsByDamageDesc;
        }
        var result = new List<InventoryItemProxy>(groups.Count);
        foreach ( var groupInfo in groups ) {
            var itemProxy = new InventoryItemProxy();
            itemProxy.Item = groupInfo.m_Item;
            itemProxy.Name = LocMan.GetStr(groupInfo.m_Item.m_itemNameKey);
            itemProxy.Usable = false;
            itemProxy.Occupied = false;
            // Amount is the group size. List.Sort is not stable, so wagons with equal damage may
            // change places.
            itemProxy.Amount = groupInfo.m_Wagons.Count;
            groupInfo.m_Wagons.Sort(wagonSort);

            foreach ( var wagon in groupInfo.m_Wagons ) {
                itemProxy.InventoryItems.Add(wagon);
            }

            result.Add(itemProxy);
        }

        return result;
    }

    private static int CompareWagonsByDamageAsc(TransportWagon x, TransportWagon y) {
        // по степени повреждения
        if ( x.CurrentDamage != y.CurrentDamage ) {
            return x.CurrentDamage > y.CurrentDamage ? 1 : -1;
        }
        return 0;
    }

    /// <summary>
    /// Reverses the ascending comparer, so damage 40 comes before damage 10.
    /// </summary>
    private static int CompareWagonsByDamageDesc(TransportWagon x, TransportWagon y) {
        // по степени повреждения
        if ( x.CurrentDamage != y.CurrentDamage ) {
            return x.CurrentDamage > y.CurrentDamage ? -1 : 1;
        }
        return 0;
    }

    private class GroupInfo : IComparable<GroupInfo> {
        public WagonItem m_Item;
        public int m_DurabilityClass;
        public List<TransportWagon> m_Wagons = new List<TransportWagon>(8);

        public GroupInfo(TransportWagon prototype) {
            m_Item = prototype.ItemData;
            m_DurabilityClass = prototype.GetDurabilityClass();
        }

        public bool IsBelongToGroup(TransportWagon wagon) {
            // The item is matched by reference, not by id, so distinct item objects always form
            // separate groups.
            return ReferenceEquals(m_Item, wagon.ItemData)
                && m_DurabilityClass == wagon.GetDurabilityClass();
        }

        /// <summary>
        /// Groups have no modification level, so the order is sortIndex, then item id, then
        /// durability class, each ascending.
        /// </summary>
        public int CompareTo(GroupInfo other) {
            // по приоритету модели
            if ( m_Item.m_sortIndex != other.m_Item.m_sortIndex ) {
                return m_Item.m_sortIndex > other.m_Item.m_sortIndex ? 1 : -1;
            }

            // по идентификатору модели
            if ( m_Item.m_itemId != other.m_Item.m_itemId ) {
                return m_Item.m_itemId > other.m_Item.m_itemId ? 1 : -1;
            }

            // по классу длительности
            if ( m_DurabilityClass != other.m_DurabilityClass ) {
                return m_DurabilityClass > other.m_DurabilityClass ? 1 : -1;
            }

            return 0;
        }
    }
}
