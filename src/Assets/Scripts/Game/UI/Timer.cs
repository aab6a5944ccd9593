using System.Diagnostics;

/// Measures a time span in seconds.
public class Timer
{
	private Stopwatch m_Stopwatch = Stopwatch.StartNew();

	public static Timer Start()
	{
		return new Timer();
	}

	/// Stops the timer and returns the seconds that passed since Start.
	public float StopAndDestroy()
	{
		m_Stopwatch.Stop();
		return (float)m_Stopwatch.Elapsed.TotalSeconds;
	}
}
