/// <summary>
/// Record of one city's item id, level, filled-quarter count and built flag, set once through the
/// constructor and read-only from outside.
/// </summary>
public class PlayerProfileCityInfo
{
	public PlayerProfileCityInfo(int cityItemId, int cityLevel, int quarterAmount, bool isBuilded)
	{
		CityItemId = cityItemId;
		CityLevel = cityLevel;
		QuarterAmount = quarterAmount;
		IsBuilded = isBuilded;
	}
	public int CityItemId { get; private set; }

	public int CityLevel { get; private set; }

	public int QuarterAmount { get; private set; }

	public bool IsBuilded { get; private set; }

}
