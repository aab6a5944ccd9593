using System.Linq;
using Drameren;

/// Makes sure the player can pay the acceleration of the contracts running on the mine's routes.
public class PhaseEnsureMineContractAcceleratePrice : PhaseEnsurePrice
{
    private int m_MineGroupId;

    public PhaseEnsureMineContractAcceleratePrice(int mineGroupId)
    {
        m_MineGroupId = mineGroupId;
    }

    protected override Pay? GetPrice()
    {
        MineLogic mine = PhaseHelperContracts.FindMine(m_MineGroupId);
        return mine != null ? PhaseHelperContracts.GetMineContracts(mine, ContractState.Executing).Select(c => c.GetRapidCompletePrice()).Aggregate(Pay.Empty, Pay.Add) : (Pay?)null;
    }
}
