/*
 * Turns the given engines into inventory proxies, one for each group of engines that share the
 * same item instance, modification level and durability class. Each group's key is copied from the
 * first engine that created it. Groups are ordered by GroupInfo.CompareTo, and the engines inside
 * each group are ordered from least to most damaged.
 */
using System.Collections.Generic;

/// <summary>
/// Группы строятся путем перебора машин и поиска для них соответсвующей группы.
/// В случае, если группа не найдена - создается новая.
/// После обработки всех машин группы сортируются по приоритету, и строятся прокси.
/// </summary>
public static class TransportWindowEngineGroupBuilder {
    /// <summary>
    /// Each engine scans every existing group, so n engines in k groups need up to n·k checks.
    /// Empty input gives an empty list.
    /// </summary>
    public static List<InventoryItemProxy> Build(IEnumerable<TransportEngine> engines) {
        var groups = new List<GroupInfo>(16);
        foreach ( var engine in engines ) {
            GroupInfo groupInfo = null;
            for ( int g = 0, glen = groups.Count; g < glen; g++ ) {
                if ( groups[g].IsBelongToGroup(engine) ) {
                    groupInfo = groups[g];
                    break;
                }
            }

            if ( groupInfo == null ) {
                groupInfo = new GroupInfo(engine);
                groups.Add(groupInfo);
            }

            groupInfo.m_Engines.Add(engine);
        }

        groups.Sort();
        var result = new List<InventoryItemProxy>(groups.Count);
        foreach ( var groupInfo in groups ) {
            var itemProxy = new InventoryItemProxy();
            itemProxy.Item = groupInfo.m_Item;
            itemProxy.Name = LocMan.GetStr(groupInfo.m_Item.m_itemNameKey);
            // Proxies are marked not usable and not occupied; Amount is the group size, so three
            // matching engines give Amount 3.
            itemProxy.Usable = false;
            itemProxy.Occupied = false;
            itemProxy.Amount = groupInfo.m_Engines.Count;
            // List.Sort is not stable, so engines with equal damage may change places.
            groupInfo.m_Engines.Sort(CompareEngines);

            foreach ( var engine in groupInfo.m_Engines ) {
                itemProxy.InventoryItems.Add(engine);
            }

            result.Add(itemProxy);
        }

        return result;
    }

    /// <summary>
    /// Orders by CurrentDamage ascending, so damage 10 comes before damage 40; equal damage
    /// compares as 0.
    /// </summary>
    private static int CompareEngines(TransportEngine x, TransportEngine y) {
        // по степени повреждения
        if ( x.CurrentDamage != y.CurrentDamage ) {
            return x.CurrentDamage > y.CurrentDamage ? 1 : -1;
        }
        return 0;
    }

    /// <summary>
    /// Holds one group's key and the engines collected into it.
    /// </summary>
    private class GroupInfo : System.IComparable<GroupInfo> {
        public TransportItem m_Item;
        public int m_ModificationLevel;
        public int m_DurabilityClass;
        public List<TransportEngine> m_Engines = new List<TransportEngine>(8);

        public GroupInfo(TransportEngine prototype) {
            m_Item = prototype.ItemData;
            m_ModificationLevel = prototype.Modification.Level;
            m_DurabilityClass = prototype.GetDurabilityClass();
        }

        public bool IsBelongToGroup(TransportEngine engine) {
            // The item is matched by reference, so two distinct item objects with the same id make
            // separate groups.
            return ReferenceEquals(m_Item, engine.ItemData)
                && m_ModificationLevel == engine.Modification.Level
                && m_DurabilityClass == engine.GetDurabilityClass();
        }

        /// <summary>
        /// Orders by sortIndex ascending, then item id ascending, then modification level
        /// descending, then durability class ascending. For the same model, a level 5 group comes
        /// before a level 2 group.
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

            // по уровню модификации
            if ( m_ModificationLevel != other.m_ModificationLevel ) {
                return m_ModificationLevel > other.m_ModificationLevel ? -1 : 1;
            }

            // по классу длительности
            if ( m_DurabilityClass != other.m_DurabilityClass ) {
                return m_DurabilityClass > other.m_DurabilityClass ? 1 : -1;
            }

            return 0;
        }
    }
}
