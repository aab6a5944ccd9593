using System;

/// <summary>Texture names of a resource's building: [0] regular, [1] winter (the Christmas location).</summary>
[Serializable]
public class ResourceToBuidlingTexture
{
    public int m_ResourceItemId;
    public string[] m_TextureNames = new string[0];

    public static int GetTextureTypeByLocationId(int locationItemId)
    {
        return locationItemId == Location.CHRISTMAS_ITEM_ID ? 1 : 0;
    }
}
