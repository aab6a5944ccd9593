using System.Collections.Generic;
using System.Linq;

/// Finishes the execution of every running train, ship and air contract.
public class PhaseCompleteTransportContractsExecution : PhaseCompleteContractsExecution
{
    protected override List<Contract> GetContracts()
    {
        return ContractManager.Instance.Contracts.Where(c => c.State == ContractState.Executing && c.IsTransportContract()).ToList();
    }
}
