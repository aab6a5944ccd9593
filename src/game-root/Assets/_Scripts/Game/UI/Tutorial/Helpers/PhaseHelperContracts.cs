using System.Collections.Generic;
using System.Linq;

/// Lookups shared by the tutorial phases that work on mine and quarter contracts.
public static class PhaseHelperContracts
{
    public static MineLogic FindMine(int mineGroupId)
    {
        MineGroupLogic group = MineManager.Instance.GetMineGroup(mineGroupId);
        return group != null ? group.ActiveMine : null;
    }

    public static BaseQuarterLogic FindQuarter(int cityItemId, int quarterItemId)
    {
        CityScreenLogic city = CityScreenManager.Instance.GetCity(cityItemId);
        return city != null ? city.Quarters.FirstOrDefault(q => q.m_item.m_itemId == quarterItemId && q.State == QuarterState.Working) : null;
    }

    /// The contracts that run on the routes of the mine (a route contract has the route's id).
    public static List<Contract> GetMineContracts(MineLogic mine, ContractState state)
    {
        if (mine == null)
        {
            return new List<Contract>();
        }
        return ContractManager.Instance.Contracts.Where(c => c.State == state && mine.Routes.Any(r => r.Id == c.Id)).ToList();
    }

    /// An idle contract of the mine's first available contract item, on its first route.
    public static Contract CreateMineContract(MineLogic mine)
    {
        ContractItem item = mine != null ? mine.GetAvailableContractsData().FirstOrDefault() : null;
        if (item == null)
        {
            return null;
        }
        RouteLogic route = mine.Routes.FirstOrDefault();
        CityLogic city = route != null ? (route.HeadNode as CityLogic ?? route.TailNode as CityLogic) : null;
        return new Contract(new ContractData(route, item, city != null ? city.CityProfile.m_ItemId : 0, mine));
    }
}
