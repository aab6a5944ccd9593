using System;

[Serializable]
public class RewardContainerItem
{
	public int m_ItemId;
	public int m_Amount;
	/// Chance of this item among the items of its group (0..1).
	public float m_ChanceWeight = 1f;

	public int ItemId { get { return m_ItemId; } }

	public int Amount { get { return m_Amount; } }

	public float ChanceWeight { get { return m_ChanceWeight; } }
}
