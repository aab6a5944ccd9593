using System.Collections.Generic;
using UnityEngine;

/// <summary>Map settings of all locations (GameData/MapObjectProfiles/LocationProfiles).</summary>
public class LocationProfileData : ScriptableObject
{
    public List<LocationProfile> m_LocationProfiles = new List<LocationProfile>();
}
