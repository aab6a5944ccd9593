using System.Linq;
using System;
using Drameren;

[Serializable]
public class ContractItem : BaseItem
{
    public int m_transportType; // TransportType as number: 0 city quarter, 1 train, 2 water, 3 air, 4 map building
    public int[] m_transportIds = new int[0];
    public int[] m_wagonIds = new int[0];
    public int[] m_EfficientWagonIds = new int[0];
    public int[] m_TransferItemsIds = new int[0];
    public int m_TransportDamage;
    public float m_rentContractFactor; // price factor of renting an engine for this contract (0: none)
    public int m_duration;
    public int m_experience;
    public int m_startMoneyGame;
    public int m_startMoneyReal;
    public ItemPrice[] m_startItems = new ItemPrice[0];
    public int m_rewardMoneyGame;
    public int m_rewardMoneyReal;
    public ItemPrice[] m_rewardItems = new ItemPrice[0];
    public RewardContainer m_completeRewards;
    public int m_fastCompleteMoneyGame;
    public int m_fastCompleteMoneyReal;
    public ItemPrice[] m_fastCompleteItems = new ItemPrice[0];
    public AirContractCategory m_AirCategory;
    public int m_minPlayerLevel;
    public int m_maxPlayerLevel;
    public int[] m_dynamicItems = new int[0];
    public int m_minWeight;
    public int m_maxWeight;
    public int m_minResourceAmount;
    public int m_maxResourceAmount;

    public override BaseItem.ItemType Type { get { return ItemType.Contract; } }

    public Pay GetStartPrice()
    {
        return new Pay { m_GameMoney = m_startMoneyGame, m_RealMoney = m_startMoneyReal, m_Items = m_startItems ?? new ItemPrice[0] };
    }

    public Pay GetAssuredReward()
    {
        return new Pay { m_GameMoney = m_rewardMoneyGame, m_RealMoney = m_rewardMoneyReal, m_Experience = m_experience, m_Items = m_rewardItems ?? new ItemPrice[0] };
    }

    public Pay GetFastCompletePrice()
    {
        return new Pay { m_GameMoney = m_fastCompleteMoneyGame, m_RealMoney = m_fastCompleteMoneyReal, m_Items = m_fastCompleteItems ?? new ItemPrice[0] };
    }

    /// Whether the contract rewards the item (fixed or random).
    public bool ContainsRewardIdem(int itemId)
    {
        return (m_rewardItems != null && m_rewardItems.Any(p => p != null && p.m_ItemId == itemId))
            || (m_completeRewards != null && m_completeRewards.GetRewardItemIds().Contains(itemId));
    }
}
