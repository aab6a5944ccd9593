/// <summary>
/// Requires a number of engines of one transport type. The message key is built from the type
/// number, so type 2 uses player_req_transport_2, filled with the count.
/// </summary>
public class RequireEnginesError : GameError
{
	public int EngineType {get; private set;}
	public int EnginesCount {get; private set;}

	public RequireEnginesError(BaseItem item, int engineType, int enginesCount) 
		: base(GameErrorCode.RequireEngines, item)
	{
		EngineType = engineType;
		EnginesCount = enginesCount;
	}
	
	protected override string GetCustomMessage()
	{
		var transportMessageKey = string.Format("player_req_transport_{0}", EngineType);
		return LocMan.GetStrFormat(transportMessageKey, EnginesCount);
	}
}
