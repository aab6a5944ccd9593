using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// История добычи ресурса по интервалам времени (кольцо из maxIntervals интервалов).
/// </summary>
public class ResourceProductivity : IResourceProductivity
{
	private readonly int m_MaxIntervals;
	private readonly int m_TrendIntervals;
	private readonly int m_IntervalSeconds;
	private List<int> m_Intervals = new List<int>();
	private long m_CurrentIntervalStart;

	public ResourceProductivity(int resourceId, int maxIntervals, int trendIntervals, int intervalSeconds)
	{
		ResourceId = resourceId;
		m_MaxIntervals = Math.Max(1, maxIntervals);
		m_TrendIntervals = Math.Max(1, trendIntervals);
		m_IntervalSeconds = Math.Max(1, intervalSeconds);
		m_CurrentIntervalStart = IntervalStart(Drameren.Tools.GetUnixTimeInSeconds());
		m_Intervals.Add(0);
	}

	public int ResourceId { get; private set; }

	private long IntervalStart(long time)
	{
		return time - time % m_IntervalSeconds;
	}

	// сдвигает историю на прошедшие с последнего обновления интервалы
	public void Refresh()
	{
		long now = IntervalStart(Drameren.Tools.GetUnixTimeInSeconds());
		long passed = Math.Min((now - m_CurrentIntervalStart) / m_IntervalSeconds, m_MaxIntervals);
		for (long i = 0; i < passed; i++)
		{
			m_Intervals.Insert(0, 0);
		}
		if (m_Intervals.Count > m_MaxIntervals)
		{
			m_Intervals.RemoveRange(m_MaxIntervals, m_Intervals.Count - m_MaxIntervals);
		}
		if (now > m_CurrentIntervalStart)
		{
			m_CurrentIntervalStart = now;
		}
	}

	public void AddResource(int amount)
	{
		m_Intervals[0] += amount;
	}

	// добыча за последние maxIntervals интервалов
	public int GetProductivity()
	{
		return m_Intervals.Sum();
	}

	// добыча за последний завершённый интервал
	public int GetLastProductivity()
	{
		return m_Intervals.Count > 1 ? m_Intervals[1] : 0;
	}

	public Trend GetTrend()
	{
		int recent = m_Intervals.Take(m_TrendIntervals).Sum();
		int previous = m_Intervals.Skip(m_TrendIntervals).Take(m_TrendIntervals).Sum();
		return recent > previous ? Trend.Up : (recent < previous ? Trend.Down : Trend.Equal);
	}

	public int GetBuildingAmount()
	{
		MineManager manager = MineManager.Instance;
		return manager != null ? manager.Mines.Count(m => m.IsBuilt && m.ItemData != null && m.ItemData.m_resourceItemId == ResourceId) : 0;
	}

	public void Store(Dictionary<string, object> data)
	{
		data["interval_start"] = m_CurrentIntervalStart;
		data["intervals"] = new List<object>(m_Intervals.Cast<object>());
	}

	public void Restore(Dictionary<string, object> data)
	{
		List<object> intervals = data.GetList("intervals");
		if (intervals.Count == 0)
		{
			return;
		}
		m_Intervals = intervals.Select(i => Convert.ToInt32(i)).Take(m_MaxIntervals).ToList();
		m_CurrentIntervalStart = data.GetLong("interval_start", m_CurrentIntervalStart);
		Refresh();
	}
}
