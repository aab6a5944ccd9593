using System;
using UnityEngine;

[Serializable]
public class CityStaticObjectProfile
{
    public string m_SpriteName;
    public Vector3 m_Position;
}
