/// <summary>
/// Counts a time budget down by ticked deltas and reports it timed out once nothing or less
/// remains.
/// </summary>
public class Timeout
{
	float m_TimeLeft;

	public Timeout(float timeout)
	{
		m_TimeLeft = timeout;
	}

	public bool TimedOut {
		get {
			return m_TimeLeft <= 0f;
		}
	}

	public void Tick(float deltaTime)
	{
		m_TimeLeft -= deltaTime;
	}

	public static Timeout GetDefaultNetworkTimeout()
	{
		return new Timeout(4f);
	}

}
