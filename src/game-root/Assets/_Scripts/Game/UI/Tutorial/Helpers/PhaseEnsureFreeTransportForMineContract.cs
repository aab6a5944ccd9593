using System.Linq;

/// Makes sure a free engine (and wagon) can run the mine's first contract: gives the missing one to the player.
public class PhaseEnsureFreeTransportForMineContract : TutorialPhase
{
    private int m_MineGroupId;

    public PhaseEnsureFreeTransportForMineContract(int mineGroupId)
    {
        m_MineGroupId = mineGroupId;
    }

    protected override void OnStarted()
    {
        Contract contract = PhaseHelperContracts.CreateMineContract(PhaseHelperContracts.FindMine(m_MineGroupId));
        if (contract == null)
        {
            Complete(false);
            return;
        }
        TransportManager manager = TransportManager.Instance;
        ContractItem item = contract.ItemData;
        TransportManager.GetTransportProfileError error;
        manager.GetTransportProfiles(item, out error);
        if (error == TransportManager.GetTransportProfileError.EngineNotFound)
        {
            TransportItem engine = PrefabData<ItemManager>.Instance.GetItems<TransportItem>(item.m_transportIds).FirstOrDefault(e => !e.m_Leasehold);
            if (engine != null)
            {
                manager.CreateEngine(engine);
            }
            manager.GetTransportProfiles(item, out error);
        }
        if (error == TransportManager.GetTransportProfileError.WagonNotFound)
        {
            WagonItem wagon = PrefabData<ItemManager>.Instance.GetItems<WagonItem>(item.m_wagonIds).FirstOrDefault(w => !w.m_Leasehold && !w.m_isTender);
            if (wagon != null)
            {
                manager.CreateWagon(wagon);
            }
            manager.GetTransportProfiles(item, out error);
        }
        Complete(error == TransportManager.GetTransportProfileError.None);
    }
}
