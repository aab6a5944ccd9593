using System.Collections.Generic;
using UnityEngine;

/// <summary>Map quarters of all locations (GameData/MapObjectProfiles/MapQuarterProfiles).</summary>
public class MapQuarterProfileData : ScriptableObject
{
    public List<MapQuarterProfile> m_ProfileList = new List<MapQuarterProfile>();

    public static MapQuarterProfileData LoadProfiles()
    {
        return DynamicContentProvider.Load("GameData/MapObjectProfiles/MapQuarterProfiles") as MapQuarterProfileData;
    }
}
