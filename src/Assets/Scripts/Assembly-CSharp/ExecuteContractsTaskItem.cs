using System;

/// Task: start contracts of these items.
[Serializable]
public class ExecuteContractsTaskItem : QuestTaskItem
{
	public int[] m_ContractItemIds = new int[0];
}
