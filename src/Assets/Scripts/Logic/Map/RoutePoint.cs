using UnityEngine;

/// <summary>
/// Точка на маршруте: положение, направление движения (градусы от оси x) и доля высоты полёта.
/// </summary>
public struct RoutePoint
{
    public Vector3 m_Position;
    public float m_Angle;
    public float m_Alpha;
}
