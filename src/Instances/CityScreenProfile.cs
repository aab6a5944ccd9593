using System;
using System.Collections.Generic;

/// <summary>Layout of a city screen: its quarters, building zones, quarter limits and decorations.</summary>
[Serializable]
public class CityScreenProfile
{
    public int m_CityItemId;
    public List<QuarterProfile> m_Quarters = new List<QuarterProfile>();
    public List<BuildingZoneProfile> m_BuildingZones = new List<BuildingZoneProfile>();
    public List<QuarterRestrictionProfile> m_QuarterRestrictions = new List<QuarterRestrictionProfile>();
    public List<CityStaticObjectProfile> m_StaticObjects = new List<CityStaticObjectProfile>();
}
