using System.Collections.Generic;
using UnityEngine;

/// <summary>Bridges of all locations (GameData/MapObjectProfiles/BridgeProfiles).</summary>
public class BridgeProfileData : ScriptableObject
{
    public List<BridgeProfile> m_BridgeProfiles = new List<BridgeProfile>();
}
