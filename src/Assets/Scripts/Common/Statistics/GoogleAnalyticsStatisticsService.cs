using System.Collections.Generic;
using UnityEngine;

/// Google Analytics: the SDK is not part of this build, so the service keeps the current screen and logs.
public class GoogleAnalyticsStatisticsService : IStatisticsService
{
	public string CurrentScreen { get; private set; }

	public void Report(List<StatisticsReport> reports, StatisticsServiceReportCallback callback)
	{
		if (callback != null)
			callback(false);
	}

	public void ReportScreen(string screenName)
	{
		CurrentScreen = screenName;
		Debug.Log("GoogleAnalyticsStatisticsService::ReportScreen " + screenName);
	}
}
