using System;
using System.Linq;
using UnityEngine;

/// <summary>Localization keys by item id (names of mines by their resource).</summary>
public class IdToLocalizationKey : MonoBehaviour
{
    [Serializable]
    public class Entry
    {
        public int m_Id;
        public string m_Key;
    }

    [SerializeField] private Entry[] m_Entries = new Entry[0];

    public string GetLocalizationKeyById(int id)
    {
        Entry entry = m_Entries == null ? null : m_Entries.FirstOrDefault(e => e != null && e.m_Id == id);
        return entry != null ? entry.m_Key : null;
    }
}
