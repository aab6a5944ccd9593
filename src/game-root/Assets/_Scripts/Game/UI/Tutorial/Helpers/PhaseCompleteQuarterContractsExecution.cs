using System.Collections.Generic;

/// Finishes the execution of a city quarter's running contract.
public class PhaseCompleteQuarterContractsExecution : PhaseCompleteContractsExecution
{
    private int m_CityItemId;
    private int m_QuarterItemId;

    public PhaseCompleteQuarterContractsExecution(int cityItemId, int quarterItemId)
    {
        m_CityItemId = cityItemId;
        m_QuarterItemId = quarterItemId;
    }

    protected override List<Contract> GetContracts()
    {
        BaseQuarterLogic quarter = PhaseHelperContracts.FindQuarter(m_CityItemId, m_QuarterItemId);
        var result = new List<Contract>();
        if (quarter != null && quarter.ActiveContract != null && quarter.ActiveContract.State == ContractState.Executing)
        {
            result.Add(quarter.ActiveContract);
        }
        return result;
    }
}
