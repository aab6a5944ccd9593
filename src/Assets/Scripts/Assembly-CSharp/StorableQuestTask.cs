using System.Collections.Generic;

/// A quest task whose progress only comes from events (not from the game state), so it is stored with the quest.
public abstract class StorableQuestTask : QuestTask, IStorable
{
	public StorableQuestTask(QuestTaskItem item) : base(item)
	{
	}

	public void Store(Dictionary<string, object> gameData)
	{
		gameData["value"] = Value;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		Value = gameData != null ? gameData.GetInt("value", 0) : 0;
		return true;
	}
}
