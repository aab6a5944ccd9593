using System;

/// <summary>
/// Marks a transport item as buffed (m_BuffDebuff &gt; 0) or debuffed (&lt; 0) in a location.
/// </summary>
[Serializable]
public class TransportBuffDebuff
{
    public int m_ItemId;
    public int m_BuffDebuff;
}
