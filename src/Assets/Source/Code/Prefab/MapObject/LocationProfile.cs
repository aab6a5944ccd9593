using System;
using UnityEngine;

/// <summary>Map settings of a location (LocationItem id; 0 = the fallback).</summary>
[Serializable]
public sealed class LocationProfile
{
    public int m_LocationId;
    public Rect m_CameraBounds;
    public Vector2 m_CameraStartPosition;
    public string[] m_AdditionalLoadableObjects = new string[0];
}
