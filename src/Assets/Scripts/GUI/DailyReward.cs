using Drameren;

/// One day of the daily bonus series.
public class DailyReward
{
    public int m_DayNumber;
    public bool m_Special;
    public Pay m_Reward;
}
