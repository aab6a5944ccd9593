using System;

[Serializable]
public class ResourceItem : BaseItem
{
    public ResourceType m_ResourceType;
    public int m_SellPriceMoneyGame;
    public int m_ReputationCoeff;
    public int m_AmountPerOneGold = 1;
    public int m_AdministartorItemid;

    public override BaseItem.ItemType Type { get { return ItemType.Resource; } }
}
