/*
 * Serializable ResourceAsset specialization for UIAtlas, adding no members of its own.
 */
using UnityEngine;

[System.Serializable]
public class UIAtlasResourceAsset : ResourceAsset<UIAtlas>
{
}
