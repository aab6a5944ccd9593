using System;
using Drameren;

[Serializable]
public class TransportItem : DeviceItem
{
    public TransportType m_transportType = TransportType.Train;
    public float m_speed;
    public int m_Size;
    public int m_WagonCountLimit;
    public int[] m_wagonIds = new int[0];
    public int[] m_EfficientWagonIds = new int[0];
    public int[] m_ModificationItemIds = new int[0];
    public int m_UpgradePriceGame;
    public int m_UpgradePriceReal;
    public ItemPrice[] m_UpgradeItems = new ItemPrice[0];
    public int m_AutohealPriceGame;
    public int m_AutohealPriceReal;
    public int m_MaxUpgradeRewardGame;
    public int m_MaxUpgradeRewardReal;
    public ItemPrice[] m_MaxUpgradeRewardItems = new ItemPrice[0];

    public override BaseItem.ItemType Type { get { return ItemType.Transport; } }

    public Pay GetUpgradePrice()
    {
        return new Pay { m_GameMoney = m_UpgradePriceGame, m_RealMoney = m_UpgradePriceReal, m_Items = m_UpgradeItems ?? new ItemPrice[0] };
    }

    public Pay GetEnableAutohealPrice()
    {
        return new Pay { m_GameMoney = m_AutohealPriceGame, m_RealMoney = m_AutohealPriceReal, m_Items = new ItemPrice[0] };
    }

    public Pay GetMaxUpgradeRewardPay()
    {
        return new Pay { m_GameMoney = m_MaxUpgradeRewardGame, m_RealMoney = m_MaxUpgradeRewardReal, m_Items = m_MaxUpgradeRewardItems ?? new ItemPrice[0] };
    }
}
