using System;

/// Task: build (upgrade to) a mine item, in a group or anywhere (0).
[Serializable]
public class BuildMineByItemTaskItem : QuestTaskItem
{
    public int m_TargetMineItemId;
    public int m_TargetMineGroupId;
}
