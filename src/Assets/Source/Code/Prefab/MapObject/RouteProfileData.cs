using System.Collections.Generic;
using UnityEngine;

/// <summary>Routes of all locations (GameData/MapObjectProfiles/RouteProfiles).</summary>
public class RouteProfileData : ScriptableObject
{
    public List<RouteProfile> m_ProfileList = new List<RouteProfile>();
}
