using System.Collections.Generic;
using UnityEngine;

/// MobileAppTracking: the SDK is not part of this build, so the service only logs what it would track.
public class MatStatisticsService : IStatisticsService
{
	public void Report(List<StatisticsReport> reports, StatisticsServiceReportCallback callback)
	{
		foreach (var report in reports)
		{
			if (report is InAppPurchaseStatisticsReport)
				Debug.Log("MatStatisticsService::Purchase " + report);
		}
		if (callback != null)
			callback(false);
	}

	public void ReportAssetBundlesDownloadingCompletion()
	{
		Debug.Log("MatStatisticsService::AssetBundlesDownloadingCompletion");
	}
}
