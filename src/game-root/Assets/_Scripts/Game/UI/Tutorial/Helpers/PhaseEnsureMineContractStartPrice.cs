using Drameren;

/// Makes sure the player (with the mine's storage) can pay the start of the mine's first contract.
public class PhaseEnsureMineContractStartPrice : PhaseEnsurePrice
{
    private int m_MineGroupId;

    public PhaseEnsureMineContractStartPrice(int mineGroupId)
    {
        m_MineGroupId = mineGroupId;
    }

    protected override Pay? GetPrice()
    {
        Contract contract = PhaseHelperContracts.CreateMineContract(PhaseHelperContracts.FindMine(m_MineGroupId));
        return contract != null ? contract.GetStartPrice() : (Pay?)null;
    }

    protected override MapObjectStorage GetStorage()
    {
        MineLogic mine = PhaseHelperContracts.FindMine(m_MineGroupId);
        return mine != null ? mine.Storage : null;
    }
}
