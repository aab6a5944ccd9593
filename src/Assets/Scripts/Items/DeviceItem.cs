using System;
using Drameren;

/// <summary>
/// An item that can be assembled from parts, broken and repaired (engines and wagons).
/// </summary>
[Serializable]
public class DeviceItem : BaseItem
{
    public ItemPrice[] m_AssembleItems = new ItemPrice[0];
    public int m_AssemblePriceGame;
    public int m_Durability;
    public int m_RepairDuration;
    public int m_RepairPriceGame;
    public int m_RepairPriceReal;
    public ItemPrice[] m_RepairItems = new ItemPrice[0];
    public int m_RapidRepairPriceGame;
    public int m_RapidRepairPriceReal;
    public bool m_Leasehold;
    public int m_Capacity;
    public int m_SlotSize;
    public int m_StarsRating;
    public int m_Reliability = 1;
    public RewardContainer m_DismantleRandomReward;

    public bool IsAssemblable()
    {
        return m_AssembleItems != null && m_AssembleItems.Length > 0;
    }

    public Pay GetAssemblePay()
    {
        return new Pay { m_GameMoney = m_AssemblePriceGame, m_Items = m_AssembleItems ?? new ItemPrice[0] };
    }

    public Pay GetRepairPrice()
    {
        return new Pay { m_GameMoney = m_RepairPriceGame, m_RealMoney = m_RepairPriceReal, m_Items = m_RepairItems ?? new ItemPrice[0] };
    }

    public Pay GetRapidRepairPrice()
    {
        return new Pay { m_GameMoney = m_RapidRepairPriceGame, m_RealMoney = m_RapidRepairPriceReal, m_Items = new ItemPrice[0] };
    }

    public int GetStarsRating()
    {
        return m_StarsRating > 0 ? m_StarsRating : Math.Max(1, m_itemLevel);
    }

    public int GetReliability()
    {
        return m_Reliability;
    }
}
