/*
 * Crate item whose contents come from two sources: the flat list m_rewardItems and the item groups
 * inside m_completeRewards. Each query walks the flat list first and then every group, resolving
 * ids through ItemManager and skipping null groups and group entries with non-positive amounts.
 * The inventory amount is clamped at 99.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class CrateItem : BaseItem
{
    public List<ItemPrice> m_rewardItems;
    public RewardContainer m_completeRewards;
    public ShopSection m_ShopSection;
    public bool m_ShowCollectWindow;
    public bool m_ShowPurchasePreviewWindow;

    public override BaseItem.ItemType Type { get { return ItemType.Crate; } }
    public override int InventoryAmountClamp { get { return 99; } }

    /// <summary>
    /// True at the first content item the predicate accepts. Flat list entries are tested whatever
    /// their amount, while group entries need a positive amount; the predicate receives whatever
    /// GetItem returns for the id.
    /// </summary>
    public bool AtLeastOneItemMatchesPredicate(System.Func<BaseItem, bool> predicate)
    {
        if (m_rewardItems != null)
        {
            for (int nRewardItem = 0; nRewardItem < m_rewardItems.Count; ++nRewardItem)
            {
                BaseItem item = PrefabData<ItemManager>.Instance.GetItem(m_rewardItems[nRewardItem].m_ItemId);
                if (predicate(item) == true)
                {
                    return true;
                }
            }
        }

        if(m_completeRewards != null  &&  m_completeRewards.Groups != null)
        {
			foreach(RewardContainerGroup rewardGroup in m_completeRewards.Groups)
			{
				if(rewardGroup == null  ||  rewardGroup.Items == null) continue;
	            foreach (RewardContainerItem rewardItem in rewardGroup.Items)
	            {
	                if (rewardItem.Amount <= 0)
	                {
						continue;
	                }

	                BaseItem item = PrefabData<ItemManager>.Instance.GetItem(rewardItem.ItemId);
					if(predicate(item) == true)
					{
						return true;
					}
	            }
			}
        }

        return false;
    }

    /// <summary>
    /// Returns false for a crate with neither flat entries nor groups; otherwise every flat entry
    /// and every positive-amount group entry must satisfy the predicate. Groups holding no
    /// positive-amount entries add no condition, so such a crate with an empty flat list returns
    /// true.
    /// </summary>
    public bool AllItemsMatchPredicate(System.Func<BaseItem, bool> predicate)
    {
        if(m_rewardItems == null  ||  m_rewardItems.Count == 0)
        {
            if(m_completeRewards == null  ||  m_completeRewards.Groups == null  ||  m_completeRewards.Groups.Count == 0)
            {
                return false; // Crate without contents
            }
        }

        if (m_rewardItems != null)
        {
            for (int nRewardItem = 0; nRewardItem < m_rewardItems.Count; ++nRewardItem)
            {
                BaseItem item = PrefabData<ItemManager>.Instance.GetItem(m_rewardItems[nRewardItem].m_ItemId);
                if(predicate(item) == false)
                {
                    return false;
                }
            }
        }

        if(m_completeRewards != null  &&  m_completeRewards.Groups != null)
        {
            foreach(RewardContainerGroup rewardGroup in m_completeRewards.Groups)
            {
				if(rewardGroup == null  ||  rewardGroup.Items == null) continue;
                foreach (RewardContainerItem rewardItem in rewardGroup.Items)
                {
                    if(rewardItem.Amount <= 0)
                    {
                        continue;
                    }

                    BaseItem item = PrefabData<ItemManager>.Instance.GetItem(rewardItem.ItemId);
                    if (predicate(item) == false)
                    {
                        return false;
                    }
                }
            }
        }
        
        return true;
    }

    /// <summary>
    /// True if any content item is a TransportItem of the given transport type; other item kinds
    /// never match.
    /// </summary>
    public bool ContainsTransport(TransportType type)
    {
        return AtLeastOneItemMatchesPredicate(i =>
        {
            if(i is TransportItem)
            {
                TransportItem ti = i as TransportItem;
                return ti.m_transportType == type;
            }

            return false;
        });
    }

    /// <summary>
    /// Returns the first content item that resolves to a TransportItem, checking positive-amount
    /// flat entries before group entries, or null when there is none. Unlike ContainsTransport,
    /// zero-amount flat entries are skipped here.
    /// </summary>
    public TransportItem GetContainingTransportItem()
    {
        ItemManager manager = PrefabData<ItemManager>.Instance;

        if (m_rewardItems != null)
        {
            foreach (var itemPrice in m_rewardItems)
            {
                if (itemPrice != null && itemPrice.m_Amount > 0)
                {
                    TransportItem transportItem = manager.GetItem(itemPrice.m_ItemId) as TransportItem;
                    if (transportItem != null)
                    {
                        return transportItem;
                    }
                }
            }
        }

        if (m_completeRewards != null && m_completeRewards.Groups != null)
        {
            foreach (RewardContainerGroup rewardGroup in m_completeRewards.Groups)
            {
                if (rewardGroup == null || rewardGroup.Items == null) continue;
                foreach (RewardContainerItem rewardItem in rewardGroup.Items)
                {
                    if (rewardItem.Amount <= 0)
                    {
                        continue;
                    }

                    TransportItem transportItem = manager.GetItem(rewardItem.ItemId) as TransportItem;
                    if (transportItem != null)
                    {
                        return transportItem;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// True if any content item resolves to a WagonItem.
    /// </summary>
    public bool ContainsWagon()
    {
        return AtLeastOneItemMatchesPredicate(i => i is WagonItem);
    }

    /// <summary>
    /// Looks only at the flat reward list: true if any resolved item fails CheckUnlockLocation for
    /// the current location. Group rewards are not examined.
    /// </summary>
    public bool ContainsAnyLockedLocationReward()
    {
        if (m_rewardItems != null)
        {
            for (int nRewardItem = 0; nRewardItem < m_rewardItems.Count; ++nRewardItem)
            {
                BaseItem item = PrefabData<ItemManager>.Instance.GetItem(m_rewardItems[nRewardItem].m_ItemId);
                if (item != null  &&  !item.CheckUnlockLocation(null))
                {
                    return true;
                }
            }
        }
		return false;
    }

    /// <summary>
    /// Positive-amount flat entries take precedence over group entries; within each source the
    /// first in order wins.
    /// </summary>
    public int GetFirstContentItemId()
    {
        if(m_rewardItems != null)
        {
			foreach (var itemPrice in m_rewardItems)
	        {
	            if(itemPrice != null  &&  itemPrice.m_Amount > 0)
	            {
					return itemPrice.m_ItemId;
				}
			}
        }

        if(m_completeRewards != null  &&  m_completeRewards.Groups != null)
        {
            foreach(RewardContainerGroup rewardGroup in m_completeRewards.Groups)
            {
				if(rewardGroup == null  ||  rewardGroup.Items == null) continue;
                foreach (RewardContainerItem rewardItem in rewardGroup.Items)
                {
                    if(rewardItem.Amount <= 0)
                    {
                        continue;
                    }

                    return rewardItem.ItemId;
                }
            }
        }

		return 0; // No items or amounts
    }

    /// <summary>
    /// Collects distinct ids of positive-amount contents in first-seen order, flat list first.
    /// Example: flat {5,1},{5,2} and a group {7,1},{5,3} give [5, 7].
    /// </summary>
    public List<int> GetContainingItemIds()
    {
        List<int> ret = new List<int>();
        if (m_rewardItems != null)
        {
            foreach (var itemPrice in m_rewardItems)
            {
                if (itemPrice != null && 
                    itemPrice.m_Amount > 0 &&
                    !ret.Contains(itemPrice.m_ItemId))
                {
                    ret.Add(itemPrice.m_ItemId);
                }
            }
        }

        if (m_completeRewards != null && m_completeRewards.Groups != null)
        {
            foreach (RewardContainerGroup rewardGroup in m_completeRewards.Groups)
            {
                if (rewardGroup == null || rewardGroup.Items == null) continue;
                foreach (RewardContainerItem rewardItem in rewardGroup.Items)
                {
                    // Null group entries are skipped.
                    if (rewardItem == null)
                    {
                        continue;
                    }
                    if (rewardItem.Amount > 0 &&
                        !ret.Contains(rewardItem.ItemId))
                    {
                        ret.Add(rewardItem.ItemId);
                    }
                }
            }
        }

        return ret;
    }
}
