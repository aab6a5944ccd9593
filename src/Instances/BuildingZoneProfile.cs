using System;
using UnityEngine;

[Serializable]
public class BuildingZoneProfile
{
    public int m_BuildingZoneItemId;
    public Vector3 m_Position;
}
