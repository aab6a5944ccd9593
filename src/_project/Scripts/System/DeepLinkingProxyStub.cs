/*
 * Holds deep links in memory and returns the last-added one first. Each link is removed as it is
 * returned, and an empty string comes back once none remain.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class DeepLinkingProxyStub : IDeepLinkingProxy
{
	public List<string> m_DeepLinks = new List<string>();

	public string GetDeepLink()
	{
		if (m_DeepLinks.Count > 0)
		{
			string deeplink = m_DeepLinks[m_DeepLinks.Count - 1];

			m_DeepLinks.Remove(deeplink);
			return deeplink;
		}

		return string.Empty;
	}
}
