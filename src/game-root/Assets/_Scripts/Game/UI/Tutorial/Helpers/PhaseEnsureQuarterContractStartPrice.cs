using System.Linq;
using Drameren;

/// Makes sure the player can pay the start of a contract (by its index) of a city quarter.
public class PhaseEnsureQuarterContractStartPrice : PhaseEnsurePrice
{
    private int m_CityItemId;
    private int m_QuarterItemId;
    private int m_ContractIndex;

    public PhaseEnsureQuarterContractStartPrice(int cityItemId, int quarterItemId, int contractIndex)
    {
        m_CityItemId = cityItemId;
        m_QuarterItemId = quarterItemId;
        m_ContractIndex = contractIndex;
    }

    protected override Pay? GetPrice()
    {
        BaseQuarterLogic quarter = PhaseHelperContracts.FindQuarter(m_CityItemId, m_QuarterItemId);
        ContractItem item = quarter != null ? PrefabData<ItemManager>.Instance.GetItems<ContractItem>(quarter.m_item.m_contracts).ElementAtOrDefault(m_ContractIndex) : null;
        return item != null ? new Contract(new ContractData(quarter, item)).GetStartPrice() : (Pay?)null;
    }
}
