/*
 * Downloads textures from URLs with WWW inside a coroutine. It hands the result to the callback,
 * or null on an error, a timeout or a tiny image. Textures it produced are destroyed with
 * GameObject.Destroy.
 */
using UnityEngine;
using System;
using System.Collections;

public class WwwTextureController : AsyncTextureController
{
    private const float TIMEOUT = 10.0f;
    private const int STUB_TEXTURE_SIZE = 8;

    protected override void LoadTexture(string path, Action<Texture2D> callback)
    {
        StartCoroutine(DownloadContainerTextureCoroutine(path, callback));
    }

    protected IEnumerator DownloadContainerTextureCoroutine(string path, Action<Texture2D> callback)
    {
        // Uses real time, so the ten-second limit is unaffected by Time.timeScale.
        float startTime = Time.realtimeSinceStartup;
        
        WWW www = new WWW(path);

        while (!www.isDone)
        {
            float waitingTime = Time.realtimeSinceStartup - startTime;
            if (waitingTime < TIMEOUT)
            {
                yield return null;
            }
            else
            {
                callback(null);
                yield break;
            }
        }

        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.textureNonReadable;
            if (texture)
            {
                // Both sides must exceed eight pixels: a 9x9 image passes, while an 8x8 or 64x8
                // image is destroyed and reported as null.
                if (texture.width > STUB_TEXTURE_SIZE && texture.height > STUB_TEXTURE_SIZE)
                {
                    callback(texture);
                } 
                else
                {
                    GameObject.Destroy(texture);
                    callback(null);
                }
            }
            else
            {
                callback(null); // texture is null
            }
        }
        else
        {
            callback(null);
        }
    }

    protected override void DestroyTexture(Texture2D texture)
    {
        GameObject.Destroy(texture);
    }
}
