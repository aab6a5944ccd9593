using System;
using UnityEngine;

[Serializable]
public class QuarterProfile
{
    public int m_Id;
    public int m_QuarterItemId;
    public int m_BuildingZoneItemId;
    public Vector3 m_Position;
    public bool m_AvailablForBuild = true;
}
