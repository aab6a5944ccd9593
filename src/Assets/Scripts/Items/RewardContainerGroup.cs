using System;
using System.Collections.Generic;
using System.Linq;

/// A group of rewards of which one is rolled with the group's chance.
[Serializable]
public class RewardContainerGroup
{
	public float m_Chance = 1f;
	public List<RewardContainerItem> m_Items = new List<RewardContainerItem>();

	public float Chance { get { return m_Chance; } }

	public List<RewardContainerItem> Items { get { return m_Items; } }

	/// True when some item of the group can be given now.
	public bool Available
	{
		get { return m_Items != null && m_Items.Any(IsItemAvailable); }
	}

	public static bool IsItemAvailable(RewardContainerItem rewardItem)
	{
		if (rewardItem == null || rewardItem.Amount <= 0)
		{
			return false;
		}
		BaseItem item = PrefabData<ItemManager>.Instance.GetItem(rewardItem.ItemId);
		return item != null && item.CheckUnlockLocation(null) && item.IsAvailable();
	}
}
