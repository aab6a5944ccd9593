/*
 * Resource asset specialized to Unity Texture, with a public parameterless constructor.
 */
using UnityEngine;

public class TextureResuourceAsset : ResourceAsset<Texture>
{
    public TextureResuourceAsset() { }
}
