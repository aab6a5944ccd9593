/*
 * Statistics service that forwards purchase and tutorial reports to the Android proxy created in
 * its constructor and ignores other report types.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerStatisticsService : IStatisticsService
{
    IAppsFlyerProxy m_Proxy;

    public AppsFlyerStatisticsService() : base()
    {
        m_Proxy = new AppsFlyerProxyAndroid();
    }

    #region IFlyerService implementation

    public void Report(List<StatisticsReport> reports, StatisticsServiceReportCallback callback)
    {
        foreach (var report in reports) {
            var type = report.GetType();
            // Types are compared exactly, so subclasses of these report types are not forwarded.
            if (type == typeof(InAppPurchaseStatisticsReport)) {
                ReportPurchase(report as InAppPurchaseStatisticsReport);
            }
            else if (type == typeof(TutorialStatisticsReport)) {
                ReportTutorial(report as TutorialStatisticsReport);
            }
        }
    }

    void ReportPurchase(InAppPurchaseStatisticsReport report)
    {
        // A report Number of 0 is sent as the first purchase.
        m_Proxy.InAppPurchase(report.ProductPrice, report.CurrencyCode, report.Number == 0);
    }

    void ReportTutorial(TutorialStatisticsReport report)
    {
        // Only completion of the first tutorial is reported. Other tutorial reports are dropped.
        if (report.FirstTutorial && report.TutorialCompleted)
        {
            m_Proxy.TutorialCompleted();
        }
    }

    public void ReportAssetBundlesDownloadingCompletion()
    {
        m_Proxy.AssetBundlesDownloadingCompleted();
    }

    #endregion
}
