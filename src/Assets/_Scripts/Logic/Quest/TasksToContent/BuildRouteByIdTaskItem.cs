using System;

/// Task: build a route.
[Serializable]
public class BuildRouteByIdTaskItem : QuestTaskItem
{
    public int m_TargetRouteId;
}
