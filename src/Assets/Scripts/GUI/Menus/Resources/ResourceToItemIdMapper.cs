using System;
using System.Linq;
using UnityEngine;

/// <summary>The item that stands for a resource: the mapped one, else the first mine producing it.</summary>
public class ResourceToItemIdMapper : MonoBehaviour
{
    [Serializable]
    public class Entry
    {
        public int m_ResourceItemId;
        public int m_ItemId;
    }

    [SerializeField] private Entry[] m_Entries = new Entry[0];

    public int GetItemIdByResourceItemId(int resourceItemId)
    {
        Entry entry = m_Entries == null ? null : m_Entries.FirstOrDefault(e => e != null && e.m_ResourceItemId == resourceItemId);
        if (entry != null)
        {
            return entry.m_ItemId;
        }
        MineItem mine = PrefabData<ItemManager>.Instance.GetItems<MineItem>(true).FirstOrDefault(m => m.m_resourceItemId == resourceItemId);
        return mine != null ? mine.m_itemId : 0;
    }
}
