using System.Collections.Generic;
using UnityEngine;

/// <summary>Cities of all locations (GameData/MapObjectProfiles/CityProfiles).</summary>
public class CityProfileData : ScriptableObject
{
    public List<CityProfile> m_CityProfiles = new List<CityProfile>();
}
