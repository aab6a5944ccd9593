using System;

[Serializable]
public class ItemLockParameterContainer
{
    public int m_UserLevel;
    public int m_UserRating;
    public int[] m_ClosedQuests = new int[0];
    public ItemLockParameter[] m_Items = new ItemLockParameter[0];
    public ItemLockParameter[] m_Transport = new ItemLockParameter[0];
    public ItemLockParameter[] m_CityLevel = new ItemLockParameter[0];
    public int[] m_Locations = new int[0];
    public int[] m_Researches = new int[0];
    public int m_BuiltQuarterId;
    public int m_BuiltQuarterCityId;

    public bool ContainsUserLevel { get { return m_UserLevel > 0; } }
    public bool ContainsUserRating { get { return m_UserRating > 0; } }
    public bool ContainsClosedQuests { get { return m_ClosedQuests != null && m_ClosedQuests.Length > 0; } }
    public bool ContainsItems { get { return m_Items != null && m_Items.Length > 0; } }
    public bool ContainsTransport { get { return m_Transport != null && m_Transport.Length > 0; } }
    public bool ContainsCityLevel { get { return m_CityLevel != null && m_CityLevel.Length > 0; } }
    public bool ContainsLocations { get { return m_Locations != null && m_Locations.Length > 0; } }
    public bool ContainsQuarter { get { return m_BuiltQuarterId > 0; } }
}
