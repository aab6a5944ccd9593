using System;
using System.Linq;
using Drameren;

/// <summary>
/// Craft recipe: costs the start price, yields the fixed reward items.
/// </summary>
[Serializable]
public class RecipeItem : BaseItem
{
    public int m_StartPriceSilver;
    public int m_StartPriceGold;
    public ItemPrice[] m_StartPriceItems = new ItemPrice[0];
    public ItemPrice[] m_RewardItemsFixed = new ItemPrice[0];

    public Pay GetStartCraftPay()
    {
        return new Pay { m_GameMoney = m_StartPriceSilver, m_RealMoney = m_StartPriceGold, m_Items = m_StartPriceItems ?? new ItemPrice[0] };
    }

    public int GetFirstRewardItemId()
    {
        ItemPrice first = m_RewardItemsFixed == null ? null : m_RewardItemsFixed.FirstOrDefault(p => p != null && p.m_Amount > 0);
        return first == null ? 0 : first.m_ItemId;
    }

    public bool ContainsItem(int itemId)
    {
        return m_RewardItemsFixed != null && m_RewardItemsFixed.Any(p => p != null && p.m_ItemId == itemId);
    }
}
