using System.Collections.Generic;

/// Reports kept together in one file until they are sent.
public class StatisticsBatch
{
	public StatisticsBatch(string path)
	{
		Path = path;
		Reports = new List<StatisticsReport>();
	}

	public string Path { get; private set; }

	public List<StatisticsReport> Reports { get; private set; }
}
