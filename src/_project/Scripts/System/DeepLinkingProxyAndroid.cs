/*
 * Reads the pending deep link by calling a static Java method through Unity's Android bridge. It
 * returns an empty string when the call returns null or throws.
 */
using System;
using UnityEngine;
using MiniJSON;

public class DeepLinkingProxyAndroid : IDeepLinkingProxy
{
	private AndroidJavaClass  m_JavaUnityExternal    = new AndroidJavaClass ("com.talritec.drameren.tools.Tools");

	public string GetDeepLink()
	{
		string deeplink;

		try
		{
			deeplink = (string) m_JavaUnityExternal.CallStatic<string>("getDeepLink");
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			deeplink = string.Empty;
		}
		
		return deeplink ?? string.Empty;
	}
}
