/*
 * Holds a default value plus optional per-platform overrides and captures
 * PlatformManager.CurrentPlatform once, at construction. The parameterless GetValue resolves
 * against that captured platform, so an existing property does not see later changes to the
 * interface preference.
 */
using System.Collections.Generic;

public class RunProperty<T>
{
	private T m_defaultValue;
	private RunPlatform m_currentPlatform;
	private Dictionary<RunPlatform, T> m_values;

	public RunProperty(T defaultValue)
	{
		m_defaultValue = defaultValue;
		m_currentPlatform = PlatformManager.CurrentPlatform;
	}

	public void SetValue(T value, params RunPlatform[] platforms)
	{
		// The map is created on the first override, and GetValue tolerates it being null.
		if (m_values == null)
		{
			m_values = new Dictionary<RunPlatform, T>();
		}

		for (int i = 0; i < platforms.Length; i++)
		{
			if (m_values.ContainsKey(platforms[i]))
			{
				m_values[platforms[i]] = value;
			}
			else
			{
				m_values.Add(platforms[i], value);
			}
		}
	}

	public void SetDefaultValue(T value)
	{
		m_defaultValue = value;
	}

	public T GetValue(RunPlatform platform)
	{
		if (m_values != null && m_values.ContainsKey(platform))
		{
			return m_values[platform];
		}

		return m_defaultValue;
	}

	public T GetValue()
	{
		return GetValue(m_currentPlatform);
	}
}
