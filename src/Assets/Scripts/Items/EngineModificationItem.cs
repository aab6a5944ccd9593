/*
 * Engine modification item data: wagon limit, durability, contract pay, reward and duration
 * factors, capacity factor, slot size and a dismantle reward container.
 */
using System;
using Drameren;
using UnityEngine;

[Serializable]
public class EngineModificationItem : BaseItem
{
	public int m_WagonsCountLimit;
	public int m_Durability;

	public float m_ContractStartPayFactor;
	public float m_ContractRandomRewardFactor;
	public float m_ContractDurationFactor;

	public float m_CapacityFactor;
    public int m_SlotSize;

    public RewardContainer m_DismantleRandomReward;

    /// <summary>
    /// Packs these fields, in this order, into a new EngineModificationParameters.
    /// </summary>
    public EngineModificationParameters GetParameters()
    {
        return new EngineModificationParameters(m_WagonsCountLimit,
                                 m_Durability,
                                 m_ContractStartPayFactor,
                                 m_ContractRandomRewardFactor,
                                 m_ContractDurationFactor,
                                 m_CapacityFactor,
                                 m_SlotSize,
                                 m_DismantleRandomReward);
    }
}
