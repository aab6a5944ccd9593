/*
 * Finds a depot engine for tutorial steps. With a positive item id, it returns the first engine
 * with that item id and modification level that the modification controller's CheckUpgradeEngine
 * accepts, or null if none does. With an id of zero or below, it returns the first train engine,
 * or null.
 */
using System.Linq;

public static class PhaseHelperDepoWindow
{
    public static TransportEngine FindEngine(int engineItemId, int engineModificationId)
    {
        if (engineItemId > 0)
        {
            foreach (TransportEngine engine in TransportManager.Instance.Engines)
            {
                if (((engine.ItemData.m_itemId == engineItemId) && (engine.Modification.Level == engineModificationId)) && TransportManager.Instance.ModificationController.CheckUpgradeEngine(engine, null))
                {
                    return engine;
                }
            }
            return null;
        }
        return TransportManager.Instance.Engines.FirstOrDefault<TransportEngine>(arg => arg.ItemData.m_transportType == TransportType.Train);
    }
}
