using System;
using Drameren;

[Serializable]
public class QuarterItem : BaseItem
{
    public enum QuarterType
    {
        None = 0,
        Administartion,
        Residential,
        Trade,
        Industrial,
        Industrial2,
        Storage,
        TransportTrain,
        TransportWater,
        TransportAir,
        BonusQuarter,
        Lab,
        Science,
        Office,
        ControlCenter
    }

    public QuarterType m_type;
    public int[] m_contracts = new int[0];
    public int m_resourceItemId;
    public int m_TransportSlotAmount;
    public int m_ContractsAmount;
    public bool m_IgnoreAdministrationLevel;
    public QuarterBonus[] m_bonuses = new QuarterBonus[0];
    public ContractBonus[] m_ContractBonuses = new ContractBonus[0];
    public float m_ReputationFactor;
    public int m_StartupContractItemId;
    public int m_PremiumContractItemId;
    public float m_StartupModeDuration;
    public float m_PremiumModeDuration;
    public int m_PremiumModePriceGame;
    public int m_PremiumModePriceReal;
    public int m_TaxSilverAmount;
    public float m_TaxPeriod;

    public override BaseItem.ItemType Type { get { return ItemType.Quarter; } }

    public Pay GetPremiumModePay()
    {
        return new Pay { m_GameMoney = m_PremiumModePriceGame, m_RealMoney = m_PremiumModePriceReal, m_Items = new ItemPrice[0] };
    }
}
