/*
 * Chooses a quality tier once from device memory and screen width, then returns the cached value.
 */
using UnityEngine;

public static class Quality
{
	public static Quality.QualityType Current
	{
		get
		{
			if (Quality.m_CachedCurrentType == Quality.QualityType.Unknown)
			{
				Quality.m_CachedCurrentType = Quality.GetCurrentQualityType();
			}
			return Quality.m_CachedCurrentType;
		}
	}

	private static Quality.QualityType GetCurrentQualityType()
	{
		// 1024 MB or less means SD whatever the screen size. An unreported size of 0 skips this
		// check, so 0 MB on a screen 1920 wide gives HD.
		if (SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize <= 1024)
		{
			return Quality.QualityType.SD;
		}
		if (Screen.width > 1024)
		{
			return Quality.QualityType.HD;
		}
		return Quality.QualityType.SD;
	}

	/// <summary>
	/// Starts as Unknown, the enum's zero value, so the first read computes the tier.
	/// </summary>
	private static Quality.QualityType m_CachedCurrentType;

	public enum QualityType
	{
		Unknown,
		HD,
		SD
	}
}
