using Drameren;

/// Makes sure the player can pay the installation of an engine modification.
public class PhaseEnsureInstallModification : PhaseEnsurePrice
{
    private int m_ModificationItemId;

    public PhaseEnsureInstallModification(int modificationItemId)
    {
        m_ModificationItemId = modificationItemId;
    }

    protected override Pay? GetPrice()
    {
        EngineModificationItem item = PrefabData<ItemManager>.Instance.GetItem(m_ModificationItemId) as EngineModificationItem;
        return item != null ? item.GetPrice() : (Pay?)null;
    }
}
