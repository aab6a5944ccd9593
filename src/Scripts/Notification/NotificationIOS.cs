/*
 * Forwards notification calls to native iOS functions. Clear cancels every scheduled local
 * notification. ScheduleLocalNotification converts the shared repeat enum to the integer the
 * native side expects, then passes it on together with the text, delay and bange value.
 */
using System.Runtime.InteropServices;

public class NotificationIOS : INotification 
{
    /// <summary>
    /// __Internal binds these declarations to functions linked into the app binary itself rather
    /// than to a separate library.
    /// </summary>
    [DllImport ("__Internal")]
    private static extern void _cancelAllLocalNotifications();

	[DllImport ("__Internal")]
    private static extern void _ScheduleLocalNotification(string alertBody, string alertAction, float delay, int repeat, int bange);

    public void Clear()
    {
        _cancelAllLocalNotifications();
    }

    public void ScheduleLocalNotification(string alertBody,
                                          string alertAction,
                                          float delay,
                                          NotificationManager.NotificationRepeatInterval repeat,
                                          int bange)
    {
        _ScheduleLocalNotification(alertBody, alertAction, delay, ToIosNotificationInterval(repeat), bange);
    }

    private int ToIosNotificationInterval(NotificationManager.NotificationRepeatInterval repeat)
    {
        // DontRepeat and any value without its own case map to 0.
        int res = 0;
        switch (repeat)
        {
            case NotificationManager.NotificationRepeatInterval.Year:
                res = 4;
                break;
            case NotificationManager.NotificationRepeatInterval.Month:
                res = 8;
                break;
            case NotificationManager.NotificationRepeatInterval.Week:
                res = 256;
                break;
            case NotificationManager.NotificationRepeatInterval.Day:
                res = 16;
                break;
            case NotificationManager.NotificationRepeatInterval.Hour:
                res = 32;
                break;
            case NotificationManager.NotificationRepeatInterval.Minute:
                res = 64;
                break;
            case NotificationManager.NotificationRepeatInterval.DontRepeat:
            default:
                res = 0;
                break;
        }
        return res;
    }
}
