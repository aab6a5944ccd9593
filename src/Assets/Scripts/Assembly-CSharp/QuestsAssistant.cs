/// Tracks the quest guide (the ActionQueue that leads the player to a task): whether one is running.
public class QuestsAssistant : BaseManager
{
	public static QuestsAssistant Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<QuestsAssistant>() : null; }
	}

	public bool QueueActive { get; private set; }

	public void QueueStart()
	{
		QueueActive = true;
	}

	/// The guide reached its last step.
	public void QueueEnded()
	{
		QueueActive = false;
	}

	/// The guide was cut short or finished early.
	public void QueueCanceled()
	{
		QueueActive = false;
	}
}
