using System;
using UnityEngine;

/// A serialised reference to a resource of type T (textures, atlases).
[Serializable]
public class ResourceAsset<T> where T : UnityEngine.Object
{
}
