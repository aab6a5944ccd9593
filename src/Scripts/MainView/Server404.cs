/*
 * Sends HTTP requests through a singleton MonoBehaviour. The static SendRequest checks the url and
 * the instance, then starts a coroutine that waits for the given delay. That coroutine issues a
 * GET when the post data is null or empty and a POST otherwise. If a handler was given, a second
 * coroutine waits for the response and then calls the handler.
 */
using System;
using System.Collections;
using UnityEngine;

public class Server404 : Singleton<Server404>
{
    private const int SERVER_OK = 100;

    public static bool SendRequest(string url, byte[] postData)
    {
        return SendRequest(url, postData, null, 0.0f);
    }

    public static bool SendRequest(string url, byte[] postData, Action<WWW> responseHandler, float delay)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("Server404 error!!! Request url is null or empty");
            // False tells the caller that nothing was scheduled; true only means the coroutine
            // started, not that the request succeeded.
            return false;
        }
        
        if (Singleton<Server404>.Instance == null)
        {
            Debug.LogError("Server404 error!!! GameObject don't instance!");
            return false;
        }
        
        Singleton<Server404>.Instance._SendRequest(url, postData, responseHandler, delay);
        return true;
    }

    private void _SendRequest(string url, byte[] postData, Action<WWW> responseHandler, float delay)
    {
        StartCoroutine(SendReqestCoroutine(url, postData, responseHandler, delay));
    }

    private IEnumerator SendReqestCoroutine(string url, byte[] postData, Action<WWW> responseHandler, float delay)
    {
        yield return new WaitForSeconds(delay);

        WWW www = null;
        if (postData == null || postData.Length == 0)
        {
            Debug.LogWarning("Server404 warning: Send get request");
            www = new WWW(url);
        }
        else
        {
            www = new WWW(url, postData);
        }

        Debug.Log("URL " + www.url);
		
        if (responseHandler != null)
        {
            // Without a handler the request is still sent, but nothing waits for its result.
            StartCoroutine(DefaultEnumerator(www, responseHandler));
        }
    }

    private IEnumerator DefaultEnumerator(WWW www, Action<WWW> responseHandler)
    {
        yield return www;

        if (responseHandler != null)
        {
            responseHandler(www);
        }
    }
}
