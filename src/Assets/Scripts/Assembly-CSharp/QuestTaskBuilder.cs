using System;
using System.Collections.Generic;

/// Creates a quest's tasks from their items: the task class of an item "XTaskItem" is "XTask".
public static class QuestTaskBuilder
{
	private const string ITEM_SUFFIX = "Item";

	public static IEnumerable<QuestTask> Build(IEnumerable<int> taskItemIds)
	{
		var result = new List<QuestTask>();
		foreach (QuestTaskItem item in PrefabData<ItemManager>.Instance.GetItems<QuestTaskItem>(taskItemIds))
		{
			string typeName = item.GetType().Name;
			Type taskType = typeName.EndsWith(ITEM_SUFFIX) ? typeof(QuestTask).Assembly.GetType(typeName.Substring(0, typeName.Length - ITEM_SUFFIX.Length)) : null;
			if (taskType != null && typeof(QuestTask).IsAssignableFrom(taskType))
			{
				result.Add((QuestTask)Activator.CreateInstance(taskType, item));
			}
			else
			{
				UnityEngine.Debug.LogError("QuestTaskBuilder: no task for item " + item.m_itemId + " (" + typeName + ")");
			}
		}
		return result;
	}
}
