/*
 * Narrows the contract-closing step to contracts waiting for close whose id equals the id of a
 * route of the given mine group's active mine.
 */
using System.Collections.Generic;
using System.Linq;

public class PhaseCloseMineContracts : PhaseCloseContracts {
    private int m_MineGroupId;
    public PhaseCloseMineContracts(int mineGroupId) {
        this.m_MineGroupId = mineGroupId;
    }
    protected override List<Contract> GetContracts() {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null) {
            MineLogic mine = mineGroup.ActiveMine;
            return (
                from c in ContractManager.Instance.Contracts
                where c.State == ContractState.WaitingForClose && mine.Routes.Any(r => r.Id == c.Id)
                select c).ToList<Contract>();
        }
        // A missing group or active mine gives an empty list, so nothing is closed and the step
        // still completes.
        return new List<Contract>();
    }
}
