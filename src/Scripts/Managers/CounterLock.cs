using System;

/// A lock that is active while it has been activated more times than deactivated.
public class CounterLock
{
	private int m_Counter;

	public event Action<CounterLock> Change;

	public bool Active
	{
		get { return m_Counter > 0; }
	}

	public void Activate()
	{
		if (++m_Counter == 1 && Change != null)
		{
			Change(this);
		}
	}

	public void Deactivate()
	{
		if (m_Counter > 0 && --m_Counter == 0 && Change != null)
		{
			Change(this);
		}
	}
}
