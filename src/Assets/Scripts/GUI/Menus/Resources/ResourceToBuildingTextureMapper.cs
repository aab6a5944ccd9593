using System;
using System.Linq;
using UnityEngine;

/// <summary>Texture names of the buildings producing a resource, one per texture type (see ResourceToBuidlingTexture).</summary>
public class ResourceToBuildingTextureMapper : MonoBehaviour
{
    [SerializeField] private ResourceToBuidlingTexture[] m_Entries = new ResourceToBuidlingTexture[0];

    public string GetTextureNameByResourceItemId(int resourceItemId, int textureType)
    {
        ResourceToBuidlingTexture entry = m_Entries == null ? null : m_Entries.FirstOrDefault(e => e != null && e.m_ResourceItemId == resourceItemId);
        if (entry == null || entry.m_TextureNames == null || entry.m_TextureNames.Length == 0)
        {
            return null;
        }
        return entry.m_TextureNames[Mathf.Clamp(textureType, 0, entry.m_TextureNames.Length - 1)];
    }
}
