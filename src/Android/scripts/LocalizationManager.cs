/*
 * Serializable key-value text pairs grouped per system language, forming localization tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocalizationData
{
	public string m_key;

	public string m_value;
}

[Serializable]
public class LocalizationInfo
{
	public SystemLanguage m_language;

	public List<LocalizationData> m_localizationData;
}
