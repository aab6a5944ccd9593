using System;

/// Task: build quarters of these items in a city.
[Serializable]
public class BuildQuarterByItemByCityTaskItem : QuestTaskItem
{
    public int[] m_TargetQuartersItemId = new int[0];
    public int m_TargetCityId;
}
