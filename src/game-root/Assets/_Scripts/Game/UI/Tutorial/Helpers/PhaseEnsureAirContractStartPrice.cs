using System.Linq;
using Drameren;

/// Makes sure the player can pay the start of the first idle air contract of the city (the one the tutorial starts).
public class PhaseEnsureAirContractStartPrice : PhaseEnsurePrice
{
    private int m_CityItemId;

    public PhaseEnsureAirContractStartPrice(int cityItemId, int quarterItemId)
    {
        m_CityItemId = cityItemId;
    }

    protected override Pay? GetPrice()
    {
        Contract contract = ContractManager.Instance.AirContracts.FirstOrDefault(c => c.State == ContractState.Idle && c.ContractData.m_CityItemId == m_CityItemId)
            ?? ContractManager.Instance.AirContracts.FirstOrDefault(c => c.State == ContractState.Idle);
        return contract != null ? contract.GetStartPrice() : (Pay?)null;
    }
}
