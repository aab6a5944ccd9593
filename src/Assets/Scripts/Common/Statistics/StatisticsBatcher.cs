using System;
using System.IO;
using UnityEngine;

/// Gathers the reports into batch files; a batch is closed (ready to send) once it is full.
public static class StatisticsBatcher
{
	private const int BATCH_SIZE = 64;
	private const int SMALL_BATCH_SIZE = 1;

	private static StatisticsBatch s_OpenBatch;
	private static long s_LastTicks;

	/// Beginners' reports go out one by one.
	public static bool SmallBatchModeEnabled { get; set; }

	public static string OpenBatchPath
	{
		get { return s_OpenBatch != null ? s_OpenBatch.Path : null; }
	}

	public static void AddReport(StatisticsReport report)
	{
		try
		{
			if (s_OpenBatch == null)
			{
				s_LastTicks = Math.Max(s_LastTicks + 1, DateTime.UtcNow.Ticks);
				s_OpenBatch = new StatisticsBatch(Path.Combine(StatisticsBatchFilesCache.Folder, s_LastTicks.ToString("D19") + ".json"));
			}

			s_OpenBatch.Reports.Add(report);
			StatisticsBatchUtility.SaveToFile(s_OpenBatch);
			StatisticsBatchFilesCache.AddFile(s_OpenBatch.Path);

			if (s_OpenBatch.Reports.Count >= (SmallBatchModeEnabled ? SMALL_BATCH_SIZE : BATCH_SIZE))
				s_OpenBatch = null;
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
		}
	}
}
