/// <summary>
/// Reports that a city has reached its limit for one quarter type, holding the city and quarter ids
/// plus the current and maximum counts. The message names the city and the quarter type along with
/// both counts. If either lookup fails, or the quarter item isn't a QuarterItem, it returns null,
/// and GameError falls back to its code-based text.
/// </summary>
public class QuartersLimitReachedError : GameError
{
	public int CityItemId {get; private set;}
	public int QuarterItemId {get; private set;}
	public int CurrentQuartersCount {get; private set;}
	public int MaxQuartersCount {get; private set;}

	public QuartersLimitReachedError(int cityItemId, int quarterItemId, int currentQuartersCount, int maxQuartersCount) 
		: base(GameErrorCode.CityQuartersLimitReached)
	{
		CityItemId = cityItemId;
		QuarterItemId = quarterItemId;
		CurrentQuartersCount = currentQuartersCount;
		MaxQuartersCount = maxQuartersCount;
	}
	
	protected override string GetCustomMessage()
	{
		var cityItem = PrefabData<ItemManager>.Instance.GetItem(CityItemId);
		var quarterItem = PrefabData<ItemManager>.Instance.GetItem(QuarterItemId) as QuarterItem;
		
		if (cityItem != null && quarterItem != null)
		{
			var cityName = LocMan.GetStr(cityItem.m_itemNameKey);
			var quarterTypeName = QuarterUtility.GetQuarterTypeName(quarterItem.m_type);
			return LocMan.GetStrFormat("limit_block_type_error", cityName, quarterTypeName, CurrentQuartersCount, MaxQuartersCount);
		}
		
		return null;
	}
}
