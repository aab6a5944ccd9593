// Stand-in for Google's Play OBB Downloader plugin (not rebuilt): looks for the main expansion file under the data folder;
// there is no store to fetch one from.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid() => Application.platform == RuntimePlatform.Android;

	public static string GetExpansionFilePath() => Path.Combine(Application.persistentDataPath, "Android", "obb");

	public static string GetMainOBBPath(string expansionFilePath)
	{
		string[] files = Directory.Exists(expansionFilePath) ? Directory.GetFiles(expansionFilePath, "main.*.obb") : new string[0];
		return files.Length > 0 ? files[0] : null;
	}

	public static void FetchOBB() => Debug.LogWarning("GooglePlayDownloader: no store to download the expansion file from");
}
