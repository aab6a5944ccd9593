using System.Collections.Generic;
using UnityEngine;

namespace GameEconomyDataBase
{
    /// <summary>City screens of all cities (GameData/CityScreenProfiles).</summary>
    public class CityScreenProfileData : ScriptableObject
    {
        public List<CityScreenProfile> m_Profiles = new List<CityScreenProfile>();
    }
}
