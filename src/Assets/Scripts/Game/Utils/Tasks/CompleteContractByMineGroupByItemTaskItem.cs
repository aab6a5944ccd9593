using System;

/// Task: complete a contract item on the routes of these mine groups.
[Serializable]
public class CompleteContractByMineGroupByItemTaskItem : QuestTaskItem
{
    public int m_TargetContractItemId;
    public int[] m_TargetMineGroupId = new int[0];
}
