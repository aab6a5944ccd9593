/// <summary>Engine values set by its installed modification.</summary>
public class EngineModificationParameters
{
    public int m_WagonsCountLimit;
    public int m_Durability;
    public float m_ContractStartPayFactor;
    public float m_ContractRandomRewardFactor;
    public float m_ContractDurationFactor;
    public float m_CapacityFactor;
    public int m_SlotSize;
    public RewardContainer m_DismantleRandomReward;

    public EngineModificationParameters(int wagonsCountLimit, int durability, float contractStartPayFactor, float contractRandomRewardFactor,
        float contractDurationFactor, float capacityFactor, int slotSize, RewardContainer dismantleRandomReward)
    {
        m_WagonsCountLimit = wagonsCountLimit;
        m_Durability = durability;
        m_ContractStartPayFactor = contractStartPayFactor;
        m_ContractRandomRewardFactor = contractRandomRewardFactor;
        m_ContractDurationFactor = contractDurationFactor;
        m_CapacityFactor = capacityFactor;
        m_SlotSize = slotSize;
        m_DismantleRandomReward = dismantleRandomReward;
    }
}
