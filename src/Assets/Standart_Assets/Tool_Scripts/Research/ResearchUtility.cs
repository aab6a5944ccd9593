using System.Linq;

/// <summary>
/// Что открывает исследование: транспорт (его можно собрать) или модификацию паровоза (её можно установить).
/// </summary>
public static class ResearchUtility
{
    private static bool IsUnlockedBy(BaseItem item, int researchItemId)
    {
        return item.m_LockParametersEx != null && item.m_LockParametersEx.m_Researches != null && item.m_LockParametersEx.m_Researches.Contains(researchItemId);
    }

    public static TransportItem GetTransportItemUnlockedByResearch(int researchItemId)
    {
        return PrefabData<ItemManager>.Instance.GetItems<TransportItem>(true).FirstOrDefault(item => IsUnlockedBy(item, researchItemId));
    }

    public static EngineModificationItem GetModificationItemUnlockedByResearch(int researchItemId)
    {
        return PrefabData<ItemManager>.Instance.GetItems<EngineModificationItem>(true).FirstOrDefault(item => IsUnlockedBy(item, researchItemId));
    }

    /// <returns>TransportItem для сборки, TransportEngine для установки модификации или null</returns>
    public static object GetRedirectFromResearchTarget(Research research)
    {
        if (research == null)
            return null;
        var transportItem = GetTransportItemUnlockedByResearch(research.Item.m_itemId);
        if (transportItem != null)
            return transportItem;
        var modification = GetModificationItemUnlockedByResearch(research.Item.m_itemId);
        if (modification == null || TransportManager.Instance == null)
            return null;
        return TransportManager.Instance.Engines
            .Where(e => e.ItemData.m_ModificationItemIds.Contains(modification.m_itemId) && !e.Modification.IsModificationInstalled(modification))
            .OrderByDescending(e => e.Modification.Level)
            .FirstOrDefault();
    }
}
