using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// Random rewards of an item (crate, contract, dismantling): groups rolled by chance, one item of each.
[Serializable]
public class RewardContainer
{
	public List<RewardContainerGroup> m_Groups = new List<RewardContainerGroup>();

	public List<RewardContainerGroup> Groups { get { return m_Groups; } }

	/// Rolls the rewards. The factor scales the amounts when factorToAmount is set, else the groups' chances.
	public List<Reward> CreateRandomReward(float factor, bool factorToAmount)
	{
		var result = new List<Reward>();
		if (m_Groups == null)
		{
			return result;
		}
		foreach (RewardContainerGroup group in m_Groups)
		{
			if (group == null || !group.Available)
			{
				continue;
			}
			float chance = factorToAmount ? group.Chance : group.Chance * factor;
			if (UnityEngine.Random.value >= chance)
			{
				continue;
			}
			List<RewardContainerItem> items = group.Items.Where(RewardContainerGroup.IsItemAvailable).ToList();
			float roll = UnityEngine.Random.value * items.Sum(i => i.ChanceWeight);
			RewardContainerItem picked = items[items.Count - 1];
			foreach (RewardContainerItem item in items)
			{
				roll -= item.ChanceWeight;
				if (roll < 0f)
				{
					picked = item;
					break;
				}
			}
			int amount = factorToAmount ? Mathf.RoundToInt(picked.Amount * factor) : picked.Amount;
			if (amount > 0)
			{
				result.Add(new Reward(picked.ItemId, amount));
			}
		}
		return result;
	}

	public List<ItemPrice> CreateRandomRewardPay(float factor, bool factorToAmount)
	{
		return CreateRandomReward(factor, factorToAmount).Cast<ItemPrice>().ToList();
	}

	public bool ContainsItem(int itemId)
	{
		return GetRewardItemIds().Contains(itemId);
	}

	/// True when some group can give an item now.
	public bool ContainsAnyAvailable()
	{
		return m_Groups != null && m_Groups.Any(g => g != null && g.Available);
	}

	/// Ids of every item this container can give.
	public List<int> GetRewardItemIds()
	{
		return (m_Groups ?? new List<RewardContainerGroup>())
			.Where(g => g != null && g.Items != null)
			.SelectMany(g => g.Items)
			.Where(i => i != null && i.Amount > 0)
			.Select(i => i.ItemId).Distinct().ToList();
	}
}
