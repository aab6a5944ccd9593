using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// The batch files waiting to be sent, oldest first (file names are creation ticks).
public static class StatisticsBatchFilesCache
{
	private const int MAX_FILE_AGE_DAYS = 14;

	private static List<string> s_Files = new List<string>();

	public static string Folder
	{
		get { return Path.Combine(Application.persistentDataPath, "statistics"); }
	}

	public static void Refresh()
	{
		s_Files = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json").OrderBy(arg => Path.GetFileName(arg), StringComparer.Ordinal).ToList() : new List<string>();
	}

	public static bool AnyFileExists()
	{
		return s_Files.Any(IsClosed);
	}

	/// The oldest batch that is no longer being filled.
	public static string GetOldestFilePath()
	{
		return s_Files.FirstOrDefault(IsClosed);
	}

	public static void AddFile(string path)
	{
		if (!s_Files.Contains(path))
			s_Files.Add(path);
	}

	public static void DeleteFile(string path)
	{
		s_Files.Remove(path);
		try
		{
			File.Delete(path);
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
		}
	}

	public static void DeleteOutdatedFiles()
	{
		long minTicks = DateTime.UtcNow.AddDays(-MAX_FILE_AGE_DAYS).Ticks;
		foreach (var path in s_Files.ToList())
		{
			long ticks;
			if (!long.TryParse(Path.GetFileNameWithoutExtension(path), out ticks) || ticks < minTicks)
				DeleteFile(path);
		}
	}

	private static bool IsClosed(string path)
	{
		return path != StatisticsBatcher.OpenBatchPath;
	}
}
