using System.Collections.Generic;
using UnityEngine;

/// <summary>Map buildings of all locations (GameData/MapObjectProfiles/MapBuildingProfiles).</summary>
public class MapBuildingProfileData : ScriptableObject
{
    public List<MapBuildingProfile> m_ProfileList = new List<MapBuildingProfile>();

    public static MapBuildingProfileData LoadProfiles()
    {
        return DynamicContentProvider.Load("GameData/MapObjectProfiles/MapBuildingProfiles") as MapBuildingProfileData;
    }
}
