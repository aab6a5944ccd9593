using System;

/// A quest task's data: how much progress completes it (and, from BaseItem, its name and acceleration price).
[Serializable]
public class QuestTaskItem : BaseItem
{
	public int m_TargetCount = 1;
}
