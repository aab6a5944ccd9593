using System;

/// Task: get an item (inventory, engine or wagon).
[Serializable]
public class GetItemTaskItem : QuestTaskItem
{
	public int m_TargetItemId;
}
