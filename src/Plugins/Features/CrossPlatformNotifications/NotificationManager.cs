/// Local notifications: while the game is in the background a reminder is scheduled; they are cleared on return.
public class NotificationManager : BaseManager
{
	public enum NotificationRepeatInterval
	{
		DontRepeat,
		Minute,
		Hour,
		Day,
		Week,
		Month,
		Year,
	}

	private const float COME_BACK_DELAY = 24 * 3600f;

	private INotification m_Notification;

	public static NotificationManager Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<NotificationManager>() : null; }
	}

	/// No notifications are scheduled while locked (during tutorials).
	public bool Locked { get; set; }

	public override void Init()
	{
		base.Init();
		m_Notification = new NotificationAndroid();
		m_Notification.Clear();
	}

	public override void OnPause(bool paused)
	{
		base.OnPause(paused);
		if (!paused)
			m_Notification.Clear();
		else if (!Locked)
			m_Notification.ScheduleLocalNotification(LocMan.GetStr("notification_come_back"), LocMan.GetStr("notification_play"), COME_BACK_DELAY, NotificationRepeatInterval.DontRepeat, 1);
	}
}
