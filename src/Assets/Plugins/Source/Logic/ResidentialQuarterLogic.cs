/*
 * Residential quarter logic that caches its active contract instead of looking it up by id. A
 * contract belongs to the quarter when either its first or its second city quarter id matches. The
 * cache is filled from ContractManager at instance start and kept current by the manager's
 * register and unregister events. The quarter's route is the one named by that contract, and the
 * quarter can also list idle routes that join two cities.
 */
using System.Linq;
using System.Collections.Generic;

using I2.Loc;
using Drameren;
using UnityEngine;

public class ResidentialQuarterLogic : BaseQuarterLogic, IUnique
{
    private CityScreenLogic m_connectedCity;
    private Contract m_ActiveContract;
    
    public ResidentialQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile profile)
        : base(cityScreenLogic, profile) 
    {
        // Event subscriptions happen only in play mode, so building the logic outside play mode
        // does not touch ContractManager.
        if (Application.isPlaying)
        {
            ContractManager.Instance.OnContractRegister += OnContractregister;
            ContractManager.Instance.OnContractUnregister += OnContractUregister;    
        }

    }

    void OnContractregister(ContractManager manager, Contract contract)
    {
        if (contract != null && contract.ContractData != null)
        {
            // Any matching registration replaces the cache, so the latest matching contract wins.
            if (contract.ContractData.m_CityQuarterId == Id || contract.ContractData.m_SecondCityQuarterId == Id)
            {
                 m_ActiveContract = contract;
            }
        }
    }

    void OnContractUregister(ContractManager manager, Contract contract)
    {
        // The cache is cleared only when the unregistered contract is the cached object itself.
        if (m_ActiveContract == contract)
        {
            m_ActiveContract = null;
            
        }
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        RefreshActiveContract();
    }

    public void RefreshActiveContract()
    {
        // Picks the first matching contract in the manager, or null when none matches.
        m_ActiveContract = ContractManager.Instance.Contracts.FirstOrDefault ( x=> x.ContractData != null && (x.ContractData.m_CityQuarterId == Id || x.ContractData.m_SecondCityQuarterId == Id));
    }
    
    public void ResetActiveContract()
    {
        m_ActiveContract = null;
    }

    public override bool Destroyable
    {
        // The quarter can be destroyed only while it works, stands on a zone building and has no
        // contract.
        get { return State == QuarterState.Working && m_zoneBuildingId != 0 && ActiveContract == null; }
    }

    #region IUnique Implementation
    public int Id { get { return m_id; } }
    #endregion

    public override int ResourceId
    {
        get
        {
            return 900009;
        }
    }

    public override bool NeedRoad
    {
        // A road is needed while no route is linked to the quarter.
        get { return LinkedRoutes.Count == 0; }
    }

    public override Contract ActiveContract
    {
        get
        {
            return m_ActiveContract;
        }
    }

    public bool WaitingForRouteBuilding { get; set; }

    public ContractItem[] GetContracts()
    {
        return PrefabData<ItemManager>.Instance.GetItems<ContractItem>(m_item.m_contracts).ToArray();
    }
    
    public IEnumerable<ContractItem> GetAvailableContractsData()
    {
        return PrefabData<ItemManager>.Instance.GetItems<ContractItem>(m_item.m_contracts);
    }

    public RouteLogic Route
    {
        get
        {
            // No contract or contract data means no route.
            if(m_ActiveContract !=null && m_ActiveContract.ContractData != null )
            {
                return RouteManager.Instance.GetRoute(m_ActiveContract.ContractData.m_RouteId);
            }

            return null;
        }
    }
    
    public List<RouteLogic> FindAvailableRoutes()
    {
        List<RouteLogic> routes = new List<RouteLogic>();
    
        CityLogic cityLogic = CityScreenLogic.CityLogic;
        if (cityLogic != null)
        {
            foreach (RouteLogic route in cityLogic.Routes)
            {
                // Routes already working are skipped, and only routes with a city at both ends are
                // kept.
                if (route.State == RouteState.Working)
                {
                    continue;
                }
                if (route.HeadNode as CityLogic != null &&
                    route.TailNode as CityLogic != null)
                {
                    routes.Add(route);
                }

            }
        }
        
        return routes;
    }
    
    public override string CannotLinkRouteMessage
    {
        get { return LocMan.GetStr("residential_quarter_not_builded"); }
    }

    public override string BuildQuarterLabel
    {
        get { return LocMan.GetStr("residential_build_quarter"); }
    }

    public override string RapidBuildQuarterLabel
    {
        get { return LocMan.GetStr("residential_rapid_build_quarter"); }
    }

    public override bool Restore(Dictionary<string, object> gameData)
    {
        // No extra state is saved; the active contract is looked up from ContractManager again in
        // OnInstanceStart.
        bool result = base.Restore(gameData);
        
        return result;
    }
    
    public override void Store(Dictionary<string, object> gameData)
    {
        base.Store(gameData);
    }
}
