using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class RouteProfile
{
    public int m_Id;
    public RouteType m_Type = RouteType.TrainRoute;
    public int m_InstanceItemId;
    public int m_HeadNodeId; // map object profile id
    public int m_TailNodeId;
    public int m_Priority;
    public List<Vector3> m_ControlPoints = new List<Vector3>();
}
