using System;

[Serializable]
public class ContractBonus
{
    public int m_ContractItemId;
    public float m_RewardFactor;
    public float m_DurationFactor;
}
