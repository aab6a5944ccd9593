/*
 * Forwards scheduling and clearing of local notifications to a static Java helper class on
 * Android, converting the repeat enum into an interval in seconds. The helper class handle is
 * created lazily on first use and then reused. Both public calls run their work through
 * SafeRunner.Run with the Android platform.
 */
using UnityEngine;

public class NotificationAndroid : INotification
{
	private AndroidJavaObject m_sender;
	private AndroidJavaObject sender
	{
		get
		{
			try
			{
				// Created once and cached; if construction throws, the exception is logged, null
				// is returned, and the next access tries again.
				if(m_sender == null)
				{
					m_sender = new AndroidJavaClass("com.talritec.drameren.notifications.NotificationHelper");
				}
			}
			catch(System.Exception ex)
			{
				Debug.LogException(ex);
			}
			return m_sender;		
		}
	}

	/// <summary>
	/// Durations in seconds: a month here is 30 days (30 × 86400 = 2592000), and a year is twelve
	/// such months (31104000, i.e. 360 days).
	/// </summary>
	private const float MINUTE = 60;
	private const float HOUR = 3600;
	private const float DAY = 86400;
	private const float WEEK =  604800;
	private const float MOUNTH = 2592000;
	private const float YEAR = 31104000;

	public void ScheduleLocalNotification(string alertBody, string alertAction, float delay, NotificationManager.NotificationRepeatInterval repeat, int bange)
	{		
		SafeRunner.Run(delegate() 
		{
		    // The delay is passed through unchanged, and the repeat interval is sent in seconds,
		    // with 0 meaning no repeat.
		    sender.CallStatic("scheduleLocalNotification", alertBody, alertAction, delay, NotificationToInterval(repeat));
		}, RuntimePlatform.Android);
	}

	public void Clear()
	{
		SafeRunner.Run(delegate() 
		{
		    sender.CallStatic("clearNotifications");
		}, RuntimePlatform.Android);
	}

	/// <summary>
	/// For example, Week maps to 604800; DontRepeat and any value not listed map to 0.
	/// </summary>
	private float NotificationToInterval(NotificationManager.NotificationRepeatInterval repeat) 
	{
		float interval = 0;
		switch (repeat) 
		{
		    case NotificationManager.NotificationRepeatInterval.Year:    
			  interval = YEAR;
			  break;    
		    case NotificationManager.NotificationRepeatInterval.Month:
			  interval = MOUNTH;
			  break;
		    case NotificationManager.NotificationRepeatInterval.Week:
			  interval = WEEK;
			  break;
		    case NotificationManager.NotificationRepeatInterval.Day:
			  interval = DAY;
			  break;
		    case NotificationManager.NotificationRepeatInterval.Hour:
			  interval = HOUR;
			  break;
		    case NotificationManager.NotificationRepeatInterval.Minute:
			  interval = MINUTE;
			  break;
		    case NotificationManager.NotificationRepeatInterval.DontRepeat:
		    default:
			  interval = 0;
			  break;
		}
		return interval;
    }
}
