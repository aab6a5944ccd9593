/*
 * Asset read by ImageManager.Refresh; each pair maps a destination id to its source id.
 */
using UnityEngine;
using System;

public class ImageManagerSettings : ScriptableObject
{
    public ImageResolveData[] m_ImageResolveData;
}

[Serializable]
public class ImageResolveData
{
    public int m_SrcItemId;
    public int m_DstItemId;
}
