using System;

/// Task: complete contracts of these items in a city.
[Serializable]
public class CompleteContractByCityTaskItem : QuestTaskItem
{
    public int[] m_ContractItemIds = new int[0];
    public int m_TargetCityItemId;
}
