using System.Collections.Generic;

/// Finishes the execution of the contracts running on a mine group's routes.
public class PhaseCompleteMineContractsExecution : PhaseCompleteContractsExecution
{
    private int m_MineGroupId;

    public PhaseCompleteMineContractsExecution(int mineGroupId)
    {
        m_MineGroupId = mineGroupId;
    }

    protected override List<Contract> GetContracts()
    {
        return PhaseHelperContracts.GetMineContracts(PhaseHelperContracts.FindMine(m_MineGroupId), ContractState.Executing);
    }
}
