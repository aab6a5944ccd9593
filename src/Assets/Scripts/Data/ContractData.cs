using System.Collections.Generic;
using System.Linq;

/// What a contract is bound to: its item, the city, quarter, map object, mine, route and the transport that runs it.
public class ContractData
{
	public int m_Id;
	public int m_ContractItemId;
	public int m_CityItemId;
	public int m_CityQuarterId;
	public int m_SecondCityQuarterId;
	public int m_MapBuildingId;
	public int m_MapQuarterId;
	public int m_MineId;
	public int m_RouteId;
	public int m_EngineId;
	public int m_ImageId;
	public List<int> m_WagonsIds = new List<int>();

	/// The contract item still exists in the item data.
	public bool m_DataCheck { get { return PrefabData<ItemManager>.Instance.GetItem(m_ContractItemId) is ContractItem; } }

	public ContractData()
	{
	}

	public ContractData(ContractItem item, int cityItemId)
	{
		m_ContractItemId = item.m_itemId;
		m_CityItemId = cityItemId;
	}

	public ContractData(BaseQuarterLogic quarter, ContractItem item) : this(item, quarter.CityScreenLogic.CityItemId)
	{
		m_Id = quarter.m_id;
		m_CityQuarterId = quarter.m_id;
		m_ImageId = quarter.m_item.m_itemId;
	}

	public ContractData(MapQuarterLogic quarter, ContractItem item) : this(item, 0)
	{
		m_Id = m_MapQuarterId = quarter.Id;
	}

	public ContractData(MapBuildingLogic building, ContractItem item) : this(item, 0)
	{
		m_Id = m_MapBuildingId = building.Id;
	}

	public ContractData(RouteLogic route, ContractItem item, int cityItemId, MineLogic mine) : this(item, cityItemId)
	{
		m_Id = m_RouteId = route != null ? route.Id : 0;
		m_MineId = mine != null ? mine.Id : 0;
	}

	public ContractData(RouteLogic route, ContractItem item, int cityItemId, ResidentialQuarterLogic quarter) : this(route, item, cityItemId, (MineLogic)null)
	{
		m_CityQuarterId = quarter != null ? quarter.m_id : 0;
	}

	public ContractData(int id, RouteLogic route, ContractItem item, int cityItemId, TransportEngine engine, IEnumerable<TransportWagon> wagons, MineLogic mine)
		: this(route, item, cityItemId, mine)
	{
		m_Id = id;
		m_EngineId = engine != null ? engine.Id : 0;
		m_ImageId = engine != null ? engine.ItemData.m_itemId : 0;
		m_WagonsIds = wagons != null ? wagons.Where(w => w != null).Select(w => w.Id).ToList() : new List<int>();
	}

	public Dictionary<string, object> Store()
	{
		return new Dictionary<string, object>
		{
			{ "id", m_Id }, { "item_id", m_ContractItemId }, { "city", m_CityItemId }, { "quarter", m_CityQuarterId },
			{ "quarter2", m_SecondCityQuarterId }, { "map_building", m_MapBuildingId }, { "map_quarter", m_MapQuarterId },
			{ "mine", m_MineId }, { "route", m_RouteId }, { "engine", m_EngineId }, { "image", m_ImageId },
			{ "wagons", m_WagonsIds.Cast<object>().ToList() }
		};
	}

	public bool Restore(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return false;
		}
		m_Id = data.GetInt("id", m_Id);
		m_ContractItemId = data.GetInt("item_id", m_ContractItemId);
		m_CityItemId = data.GetInt("city", m_CityItemId);
		m_CityQuarterId = data.GetInt("quarter", 0);
		m_SecondCityQuarterId = data.GetInt("quarter2", 0);
		m_MapBuildingId = data.GetInt("map_building", 0);
		m_MapQuarterId = data.GetInt("map_quarter", 0);
		m_MineId = data.GetInt("mine", 0);
		m_RouteId = data.GetInt("route", 0);
		m_EngineId = data.GetInt("engine", 0);
		m_ImageId = data.GetInt("image", 0);
		m_WagonsIds = TransportUtility.GetIds(data, "wagons");
		return true;
	}
}
