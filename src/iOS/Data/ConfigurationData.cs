/*
 * Asset holding per-build app ids, store link, server path and a statistics switch.
 */
using UnityEngine;

public class ConfigurationData : ScriptableObject
{
	public string m_AppleAppId;

	public string m_AppStoreLink;

	public string m_ConfigName;

	public string m_ServerPath;

	public string m_FacebookAppId;

	public string m_FacebookAppNamespace;

	public bool m_StatisticsDisabled;
}
