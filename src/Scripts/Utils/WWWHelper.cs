/*
 * Downloads a URL by creating a temporary GameObject whose coroutine polls the WWW request once
 * per frame until it finishes. The coroutine then passes the request to the callback and destroys
 * the object.
 */
using UnityEngine;
using System;
using System.Collections;

public class WWWHelper : MonoBehaviour
{
	public delegate void OnComplete(WWW www);

	public WWWHelper()
	{
	}

	public static WWWHelper DownloadURL(string url, WWWHelper.OnComplete onComplete)
	{
		GameObject gameObject = new GameObject("WWWHelper");
		WWWHelper wWWHelper = gameObject.AddComponent<WWWHelper>();
		wWWHelper.Init(url, onComplete);
		return wWWHelper;
	}

	private void Init(string url, WWWHelper.OnComplete onComplete)
	{
		base.StartCoroutine(this.Download(url, onComplete));
	}

	private IEnumerator Download(string url, WWWHelper.OnComplete onComplete)
	{
		WWW www = new WWW(url);
		while (!www.isDone)
		{
			yield return null;
		}
		// The callback runs whether or not the request failed; checking for errors is left to it.
		if (onComplete != null)
		{
			onComplete(www);
		}
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}
}
