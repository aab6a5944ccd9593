using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// Writes and reads a batch file: {"reports":[{"type_id":..,"data":{..}}]} (type ids of StaticActivator).
public static class StatisticsBatchUtility
{
	public static void SaveToFile(StatisticsBatch batch)
	{
		var reports = new List<object>(batch.Reports.Count);
		foreach (var report in batch.Reports)
			reports.Add(new Dictionary<string, object> { { "type_id", StaticActivator.GetTypeId(report.GetType()) }, { "data", report.Data } });

		Directory.CreateDirectory(Path.GetDirectoryName(batch.Path));
		File.WriteAllText(batch.Path, MiniJSON.Json.Serialize(new Dictionary<string, object> { { "reports", reports } }));
	}

	public static StatisticsBatch LoadFromFile(string path)
	{
		try
		{
			var json = MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
			if (json == null)
				return null;

			var batch = new StatisticsBatch(path);
			foreach (var rawReport in json.GetList("reports"))
			{
				var reportData = rawReport as Dictionary<string, object>;
				var report = reportData != null ? StaticActivator.CreateInstance(reportData.GetInt("type_id", StaticActivator.InvalidTypeId)) as StatisticsReport : null;
				if (report != null && report.Restore(reportData.GetData("data")))
					batch.Reports.Add(report);
			}
			return batch.Reports.Count > 0 ? batch : null;
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
			return null;
		}
	}
}
