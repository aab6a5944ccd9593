/// <summary>
/// Lazily builds and caches one Android options container. After a reset, the next access builds a
/// new one.
/// </summary>
public class RunOptions
{
	private static RunOptionsContainer m_Container = null;
	public static RunOptionsContainer Container
	{
		get
		{
			if (m_Container == null)
			{
				m_Container = new RunOptionsContainerAndroid();
			}

			return m_Container;
		}
	}

	public static void ResetRunOptions()
	{
		m_Container = null;
	}
}
