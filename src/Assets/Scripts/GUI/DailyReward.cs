using System;
using Drameren;

/// One day of the daily bonus series.
public class DailyReward : IComparable<DailyReward>
{
    public int m_DayNumber;
    public bool m_Special;
    public Pay m_Reward;

    public int CompareTo(DailyReward other)
    {
        return other == null ? 1 : m_DayNumber.CompareTo(other.m_DayNumber);
    }
}
