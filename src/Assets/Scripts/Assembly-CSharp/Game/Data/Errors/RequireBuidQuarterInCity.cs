/*
 * Error for an item locked until a given quarter is built; the city and quarter ids come from the
 * item's lock parameters. A positive city id selects the city-specific code and message, and zero
 * or less selects the general ones. The message uses the quarter's localized name, adding a level
 * suffix above level one. A failed lookup leaves that name empty.
 */
using Constructor.GameStruct.City.Inner;

public class RequireBuidQuarterInCityError : GameError
{
	public int m_CityId;
	public int m_QuarterId;

	public RequireBuidQuarterInCityError(BaseItem item) : base(item.m_LockParametersEx.m_BuiltQuarterCityId > 0 ? GameErrorCode.RequireBuidQuarterInCity : GameErrorCode.RequireBuidQuarter, item)
	{
		m_CityId = item.m_LockParametersEx.m_BuiltQuarterCityId;
		m_QuarterId = item.m_LockParametersEx.m_BuiltQuarterId;
	}
	
	protected override string GetCustomMessage()
	{
		var quarterName = string.Empty;
		var quarterItem = PrefabData<ItemManager>.Instance.GetItem(m_QuarterId);
		if (quarterItem != null) 
		{
			if(quarterItem.m_itemLevel > 1) 
			{
				quarterName = LocMan.GetStr(quarterItem.m_itemNameKey) + " (" + LocMan.GetStrFormat("basic_level", quarterItem.m_itemLevel.ToString()) + ")";
			} 
			else 
			{
				quarterName = LocMan.GetStr(quarterItem.m_itemNameKey);
			}
		}

		if(m_CityId > 0)
		{
			var cityName = string.Empty;
			var cityItem = PrefabData<ItemManager>.Instance.GetItem(m_CityId);
			if (cityItem != null) 
			{
				cityName = LocMan.GetStr(cityItem.m_itemNameKey);
			}

			return LocMan.GetStrFormat("quarter_req_another_quarter_city", quarterName, cityName);
		}
		else
		{
			return LocMan.GetStrFormat("quarter_req_another_quarter", quarterName);
		}
	}
}
