using System;

/// Task: build routes of a mine group.
[Serializable]
public class BuildRouteByMineGroupTaskItem : QuestTaskItem
{
    public int m_TargetMineGroupId;
}
