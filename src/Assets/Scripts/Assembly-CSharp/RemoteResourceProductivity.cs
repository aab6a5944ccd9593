/// <summary>
/// Добыча ресурса другого игрока, полученная с сервера.
/// </summary>
public class RemoteResourceProductivity : IResourceProductivity
{
	private int m_Productivity;
	private Trend m_Trend;
	private int m_BuildingAmount;

	public RemoteResourceProductivity(int productivity, Trend trend, int resourceId, int buildingAmount)
	{
		m_Productivity = productivity;
		m_Trend = trend;
		ResourceId = resourceId;
		m_BuildingAmount = buildingAmount;
	}

	public int ResourceId { get; private set; }

	public int GetProductivity()
	{
		return m_Productivity;
	}

	public Trend GetTrend()
	{
		return m_Trend;
	}

	public int GetBuildingAmount()
	{
		return m_BuildingAmount;
	}
}
