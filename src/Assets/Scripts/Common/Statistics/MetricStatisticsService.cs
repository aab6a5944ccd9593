using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// The primary statistics service: sends the reports to the game's metric server.
public class MetricStatisticsService : IStatisticsService
{
	private const string REPORT_PATH = "/partner/metric/report.php";

	public void Report(List<StatisticsReport> reports, StatisticsServiceReportCallback callback)
	{
		StatisticsManager.Instance.StartCoroutine(Send(reports, callback));
	}

	private IEnumerator Send(List<StatisticsReport> reports, StatisticsServiceReportCallback callback)
	{
		var profile = PlayerProfileManager.Instance;
		var form = new WWWForm();
		form.AddField("user_id", profile != null ? profile.UserId : string.Empty);
		form.AddField("reports", MiniJSON.Json.Serialize(reports.Where(arg => arg.Type != 0).Select(arg => (object) arg.Data).ToList()));
		var www = new WWW(GameConfig.GetActiveConfig().ServerPath + REPORT_PATH, form);
		yield return www;

		var answer = string.IsNullOrEmpty(www.error) ? MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object> : null;
		bool success = answer != null && answer.GetInt("status", 0) == 100;
		if (!success)
			Debug.LogWarning("MetricStatisticsService: reports not taken: " + (www.error ?? www.text));
		if (callback != null)
			callback(success);
	}
}
