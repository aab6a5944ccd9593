using System;
using UnityEngine;

/// Google Play Games. The Play Games SDK is not part of this build, so there is no signed-in player:
/// players are not found and the achievements screen cannot open.
public class GooglePlayServicesManager : BaseManager
{
    public static GooglePlayServicesManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<GooglePlayServicesManager>() : null; }
    }

    public void GetPlayer(string playerId, Action<GooglePlayServicePlayer> callback)
    {
        callback(null);
    }

    public void OpenGameCenter()
    {
        Debug.Log("GooglePlayServicesManager::OpenGameCenter: not signed in");
    }
}
