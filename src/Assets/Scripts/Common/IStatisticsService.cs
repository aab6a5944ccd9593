using System.Collections.Generic;

/// A receiver of the game's statistics reports; the callback (may be null) tells whether they were taken.
public interface IStatisticsService
{
	void Report(List<StatisticsReport> reports, StatisticsServiceReportCallback callback);
}
