using System;

/// <summary>
/// A bonus of a quarter level: m_bonusType is a BonusType, the bonus applies to item m_itemId.
/// </summary>
[Serializable]
public class QuarterBonus : IBonusItem
{
    public int m_bonusType;
    public int m_itemId;
    public int m_amount;

    public int ItemId { get { return m_itemId; } }
    public int Amount { get { return m_amount; } }
}
