/// The platform's local notifications.
public interface INotification
{
	void ScheduleLocalNotification(string alertBody, string alertAction, float delay, NotificationManager.NotificationRepeatInterval repeat, int bange);

	void Clear();
}
