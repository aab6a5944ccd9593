/*
 * Looks up a Google Play player by the given id and downloads that player's image URL with the
 * inherited WWW coroutine. It reports null when there is no player or no URL.
 */
using UnityEngine;
using System;

public class GooglePlayTextureController : WwwTextureController
{
    protected override void LoadTexture(string path, Action<Texture2D> callback)
    {
        GooglePlayServicesManager.Instance.GetPlayer(path, delegate(GooglePlayServicePlayer user) 
        {
            if (user != null && !string.IsNullOrEmpty(user.m_ImageUrl))
            {
                StartCoroutine(DownloadContainerTextureCoroutine(user.m_ImageUrl, callback));
            }
            else
            {
                callback(null);
            }
        });
    }
}
