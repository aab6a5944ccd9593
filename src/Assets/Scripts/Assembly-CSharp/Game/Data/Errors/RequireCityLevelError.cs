/// <summary>
/// Requires a city to reach a level. The message names the city, or its raw id if the lookup fails,
/// along with the level; the handler uses CityItemId to find the administration quarter.
/// </summary>
public class RequireCityLevelError : GameError
{
	public int CityItemId {get; private set;}
	public int Level {get; private set;}

	public RequireCityLevelError(BaseItem item, int cityItemId, int level) 
		: base(GameErrorCode.RequireCityLevel, item)
	{
		CityItemId = cityItemId;
		Level = level;
	}
	
	protected override string GetCustomMessage()
	{
		var cityItem = PrefabData<ItemManager>.Instance.GetItem(CityItemId);
		var cityName = cityItem != null ? LocMan.GetStr(cityItem.m_itemNameKey) : CityItemId.ToString();
		
		return LocMan.GetStrFormat("player_req_city_level", cityName, Level);
	}
}
