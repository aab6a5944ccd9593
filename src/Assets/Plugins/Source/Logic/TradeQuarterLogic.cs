/*
 * Trade quarter logic whose contract is found in ContractManager under the quarter's own id. It
 * can be destroyed only while working, placed on a building zone and free of contracts. Its
 * contract choices come from the profile's contract item ids.
 */
using System.Linq;

using Drameren;

public class TradeQuarterLogic : BaseQuarterLogic, IUnique
{
    public TradeQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile profile)
        : base(cityScreenLogic, profile)
    {
    }

	#region IUnique Implementation
	public int Id { get { return m_id; } }
	#endregion

    public override int ResourceId
    {
        get
        {
            // Fixed resource id for this quarter type.
            return 900009;
        }
    }

    public override Contract ActiveContract
    {
        get
        {
        	return ContractManager.Instance.GetContract(m_id);
        }
    }

    public override bool Destroyable
    {
        get { return State == QuarterState.Working && Profile.m_BuildingZoneItemId != 0 && ActiveContract == null; }
    }

    public ContractItem[] GetContracts()
    {
        // Returns an array, while GetAvailableContractsData returns the lookup's enumerable
        // directly.
        return PrefabData<ItemManager>.Instance.GetItems<ContractItem>(m_item.m_contracts).ToArray();
    }
    
    public System.Collections.Generic.IEnumerable<ContractItem> GetAvailableContractsData()
    {
        return PrefabData<ItemManager>.Instance.GetItems<ContractItem>(m_item.m_contracts);
    }
}
