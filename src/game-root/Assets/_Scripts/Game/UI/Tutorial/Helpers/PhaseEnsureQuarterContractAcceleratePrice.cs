using Drameren;

/// Makes sure the player can pay the acceleration of a city quarter's running contract.
public class PhaseEnsureQuarterContractAcceleratePrice : PhaseEnsurePrice
{
    private int m_CityItemId;
    private int m_QuarterItemId;

    public PhaseEnsureQuarterContractAcceleratePrice(int cityItemId, int quarterItemId)
    {
        m_CityItemId = cityItemId;
        m_QuarterItemId = quarterItemId;
    }

    protected override Pay? GetPrice()
    {
        BaseQuarterLogic quarter = PhaseHelperContracts.FindQuarter(m_CityItemId, m_QuarterItemId);
        return quarter != null && quarter.ActiveContract != null ? quarter.ActiveContract.GetRapidCompletePrice() : (Pay?)null;
    }
}
