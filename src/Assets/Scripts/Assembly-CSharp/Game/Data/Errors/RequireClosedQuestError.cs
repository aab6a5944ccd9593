/// <summary>
/// Requires a closed quest. The message shows the quest's localized name, or its numeric id if the
/// lookup fails; GameFeatureLockedError also reads QuestItemId.
/// </summary>
public class RequireClosedQuestError : GameError
{
	public int QuestItemId {get; private set;}
	
	public RequireClosedQuestError(BaseItem item, int questItemId) : base(GameErrorCode.RequireClosedQuest, item)
	{
		QuestItemId = questItemId;
	}
	
	protected override string GetCustomMessage()
	{
		var item = PrefabData<ItemManager>.Instance.GetItem(QuestItemId);
		var questName = item != null ? LocMan.GetStr(item.m_itemNameKey) : QuestItemId.ToString();
		return LocMan.GetStrFormat("player_req_close_quest", questName);
	}
}
