/*
 * Holds an array pairing resource ids with GameObjects, serializable so that Unity stores it on
 * the component.
 */
using System;
using UnityEngine;

public class UIResourceBuildingItem : MonoBehaviour
{
    public ResourcePrefabMapping[] m_Objects;
}

[Serializable]
public class ResourcePrefabMapping
{
    public int m_ResourceId;
    public GameObject m_GameObject;
}
