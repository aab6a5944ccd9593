using System;

/// Task: get an item by completing contracts of these items.
[Serializable]
public class GetItemByContractsTaskItem : QuestTaskItem
{
	public int m_TargetItemId;
	public int[] m_ContractItemIds = new int[0];
}
