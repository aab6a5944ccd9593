/// A tutorial step reached, with the seconds since the previous step.
public class TutorialStatisticsReport : StatisticsReport
{
	public const int COMPLETED_STEP = 100000;

	public TutorialStatisticsReport()
	{
	}

	public TutorialStatisticsReport(long sessionId, long timestamp, int moneyReal, int tutorialId, int tutorialStep, int delta)
		: base(MetricType.Tutorial, sessionId, timestamp, moneyReal)
	{
		m_Data["tutorial_id"] = tutorialId;
		m_Data["step"] = tutorialStep;
		m_Data["delta"] = delta;
	}

	public bool FirstTutorial
	{
		get { return m_Data.GetInt("tutorial_id") == TutorialBuilder.STAT_FIRST_TUTORIAL_ID; }
	}

	public bool TutorialCompleted
	{
		get { return m_Data.GetInt("step") == COMPLETED_STEP; }
	}
}
