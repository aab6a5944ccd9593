using System.Collections.Generic;
using UnityEngine;

/// <summary>Mine groups of all locations (GameData/MapObjectProfiles/MineProfiles).</summary>
public class MineProfileData : ScriptableObject
{
    public List<MineGroupProfile> m_MineGroups = new List<MineGroupProfile>();
}
