using System;
using System.Linq;
using UnityEngine;

/// <summary>Building texture names by item id (quarters, map quarters, mines).</summary>
public class IdToBuildingTextureMapper : MonoBehaviour
{
    [Serializable]
    public class Entry
    {
        public int m_ItemId;
        public string m_TextureName;
    }

    [SerializeField] private Entry[] m_Entries = new Entry[0];

    public string GetTextureNameByItemId(int itemId)
    {
        Entry entry = m_Entries == null ? null : m_Entries.FirstOrDefault(e => e != null && e.m_ItemId == itemId);
        return entry != null ? entry.m_TextureName : null;
    }
}
