/*
 * Loader stub: every request reports null at once, and destroying a texture does nothing.
 */
using System;
using UnityEngine;

public class GameCenterTextureController : AsyncTextureController
{
    protected override void LoadTexture(string path, Action<Texture2D> callback)
    {
        callback(null);
    }

    protected override void DestroyTexture(Texture2D texture)
    {
    }
}
