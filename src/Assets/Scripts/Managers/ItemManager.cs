using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Item database: every item of ItemContainer by id, typed lookups and upgrade chains.
/// </summary>
public class ItemManager : PrefabData<ItemManager>
{
    private Dictionary<int, BaseItem> m_Items;
    private List<BaseItem> m_SortedItems;

    protected override void Init()
    {
        m_Items = new Dictionary<int, BaseItem>();
        foreach (BaseItem item in PrefabData<ItemContainer>.Instance.GetAllItems())
        {
            if (m_Items.ContainsKey(item.m_itemId))
            {
                Debug.LogError("Duplicate item id " + item.m_itemId);
                continue;
            }
            m_Items[item.m_itemId] = item;
        }
        m_SortedItems = m_Items.Values.ToList();
        m_SortedItems.Sort();
    }

    public BaseItem GetItem(int itemId)
    {
        BaseItem item;
        return m_Items.TryGetValue(itemId, out item) ? item : null;
    }

    public IEnumerable<T> GetItems<T>(bool sorted = false) where T : BaseItem
    {
        return (sorted ? m_SortedItems : (IEnumerable<BaseItem>)m_Items.Values).OfType<T>().ToList();
    }

    public IEnumerable<BaseItem> GetItems(IEnumerable<int> itemIds)
    {
        return GetItems<BaseItem>(itemIds);
    }

    public IEnumerable<T> GetItems<T>(IEnumerable<int> itemIds) where T : BaseItem
    {
        List<T> result = new List<T>();
        if (itemIds != null)
        {
            foreach (int id in itemIds)
            {
                T item = GetItem(id) as T;
                if (item != null)
                {
                    result.Add(item);
                }
            }
        }
        return result;
    }

    /// <summary>Items that upgrade (directly or through others) into the item, nearest first.</summary>
    public List<BaseItem> GetUpgradeSequencePrevious(BaseItem item)
    {
        List<BaseItem> result = new List<BaseItem>();
        for (BaseItem prev = FindPrevious(item); prev != null && prev != item && !result.Contains(prev); prev = FindPrevious(prev))
        {
            result.Add(prev);
        }
        return result;
    }

    /// <summary>Items that the item upgrades into, nearest first.</summary>
    public List<BaseItem> GetUpgradeSequenceNext(BaseItem item)
    {
        List<BaseItem> result = new List<BaseItem>();
        for (BaseItem next = item == null ? null : GetItem(item.m_upgradeItemId); next != null && next != item && !result.Contains(next); next = GetItem(next.m_upgradeItemId))
        {
            result.Add(next);
        }
        return result;
    }

    public List<BaseItem> GetUpgradeSequenceFull(BaseItem item)
    {
        List<BaseItem> result = GetUpgradeSequencePrevious(item);
        result.Reverse();
        result.Add(item);
        result.AddRange(GetUpgradeSequenceNext(item));
        return result;
    }

    private BaseItem FindPrevious(BaseItem item)
    {
        return item == null || item.m_itemId == 0 ? null : m_SortedItems.FirstOrDefault(i => i.m_upgradeItemId == item.m_itemId);
    }
}
