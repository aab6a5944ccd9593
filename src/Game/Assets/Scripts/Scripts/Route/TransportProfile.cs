/// <summary>
/// Pairs an engine with wagons. It is valid with an engine of any non-train type, while a train
/// also needs a non-empty wagon array whose first entry is set.
/// </summary>
public class TransportProfile
{
    public TransportEngine m_engine;
    public TransportWagon[] m_wagons;

    public bool IsValid()
    {
        if (m_engine != null)
        {
            if (m_engine.Type == TransportType.Train)
            {
                if (m_wagons != null && m_wagons.Length > 0 && m_wagons[0] != null)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }
}
