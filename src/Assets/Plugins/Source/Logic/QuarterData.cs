/*
 * Serializable placement record of a city quarter: its id, item id, zone building id, position and
 * whether it can be built on. All fields can be read and changed through properties. The private
 * fields carry SerializeField so Unity saves them.
 */
using UnityEngine;

[System.Serializable]
public class QuarterData
{
    [SerializeField] private int m_id;
    [SerializeField] private int m_itemId;
    [SerializeField] private int m_zoneBuildingId;
    [SerializeField] private Vector2 m_position;
    /// <summary>
    /// The true initializer is replaced by the constructor argument whenever the constructor runs.
    /// </summary>
    [SerializeField] private bool m_AvailablForBuild = true;

    public QuarterData(int id, int itemId, int zoneBuildingId, Vector2 position, bool availablForBuild)
    {
        m_id = id;
        m_itemId = itemId;
        m_zoneBuildingId = zoneBuildingId;
        m_position = position;
        m_AvailablForBuild = availablForBuild;
    }

    public bool AvailablForBuild
    {
        get { return m_AvailablForBuild; }
        set { m_AvailablForBuild = value; }
    }

    public int Id
    {
        get { return m_id; }
        set { m_id = value; }
    }
    public int ItemId
    {
        get { return m_itemId; }
        set { m_itemId = value; }
    }
    public int ZoneBuildingId
    {
        get { return m_zoneBuildingId; }
        set { m_zoneBuildingId = value; }
    }
    public Vector2 Position
    {
        get { return m_position; }
        set { m_position = value; }
    }
}
