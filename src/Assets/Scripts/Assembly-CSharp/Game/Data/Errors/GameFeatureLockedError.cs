/*
 * Error for a locked game feature, wrapping the reason it is locked. GetCustomMessage picks
 * localized text by pairing the reason's type (user level, closed quest, or anything else) with
 * one of four features: Research, ScienceQuarter, EngineModification and Dismantle. The level and
 * quest variants are filled with the required level or the quest's localized name. Any other
 * feature, or a null reason, yields null, so GameError.GetMessage falls back to the code-based key
 * and then to the default text.
 */
using Constructor.GameStruct.City.Inner;

public class GameFeatureLockedError : GameError
{
	public GameFeature Feature {get; private set;}
	public GameError LockReason {get; private set;}

	public GameFeatureLockedError(GameFeature feature, GameError lockReason) 
		: base(GameErrorCode.GameFeatureIsLocked)
	{
		Feature = feature;
		LockReason = lockReason;
	}
	
	protected override string GetCustomMessage()
	{
		if (LockReason != null)
		{
			if (LockReason is RequireUserLevelError)
			{
				var requiredLevel = (LockReason as RequireUserLevelError).RequiredLevel;
				
				if (Feature == GameFeature.Research)
				{
					return LocMan.GetStrFormat("locked_research_message_lvl", requiredLevel);
				}
				
				if (Feature == GameFeature.ScienceQuarter)
				{
					return LocMan.GetStrFormat("locked_academy_message_lvl", requiredLevel);
				}
				
				if (Feature == GameFeature.EngineModification)
				{
					return LocMan.GetStrFormat("locked_modifications_message_lvl", requiredLevel);
				}
				
				if (Feature == GameFeature.Dismantle)
				{
					return LocMan.GetStrFormat("locked_dismantle_message_lvl", requiredLevel);
				}
			}
			else if (LockReason is RequireClosedQuestError)
			{
				// A failed lookup, or an item that isn't a QuestItem, gives an empty name rather
				// than failing, so the message still formats.
				var item = PrefabData<ItemManager>.Instance.GetItem((LockReason as RequireClosedQuestError).QuestItemId) as QuestItem;
				var itemName = item != null ? LocMan.GetStr(item.m_itemNameKey) : string.Empty;
				
				if (Feature == GameFeature.Research)
				{
					return LocMan.GetStrFormat("locked_research_message_qu", itemName);
				}
				
				if (Feature == GameFeature.ScienceQuarter)
				{
					return LocMan.GetStrFormat("locked_academy_message_qu", itemName);
				}
				
				if (Feature == GameFeature.EngineModification)
				{
					return LocMan.GetStrFormat("locked_modifications_message_qu", itemName);
				}
				
				if (Feature == GameFeature.Dismantle)
				{
					return LocMan.GetStrFormat("locked_dismantle_message_qu", itemName);
				}
			}
			else
			{
				if (Feature == GameFeature.Research)
				{
					return LocMan.GetStr("locked_research_message");
				}
				
				if (Feature == GameFeature.ScienceQuarter)
				{
					return LocMan.GetStr("locked_academy_message");
				}
				
				if (Feature == GameFeature.EngineModification)
				{
					return LocMan.GetStr("locked_modifications_message");
				}
				
				if (Feature == GameFeature.Dismantle)
				{
					return LocMan.GetStr("locked_dismantle_message");
				}
			}
		}
		
		return null;
	}
}
