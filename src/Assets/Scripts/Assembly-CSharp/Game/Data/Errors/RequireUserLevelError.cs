/// <summary>
/// Requires a player level. The message fills in RequiredLevel, which GameFeatureLockedError also
/// reads for its level texts.
/// </summary>
public class RequireUserLevelError : GameError
{
	public int RequiredLevel {get; private set;}
	
	public RequireUserLevelError(BaseItem item, int requiredLevel) 
		: base(GameErrorCode.RequireUserLevel, item)
	{
		RequiredLevel = requiredLevel;
	}
	
	protected override string GetCustomMessage()
	{
		return LocMan.GetStrFormat("player_req_level", RequiredLevel);
	}
}
