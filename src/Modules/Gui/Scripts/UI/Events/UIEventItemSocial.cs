/*
 * Social event tile. Init sets the Facebook or Twitter button sprite after the base setup.
 * UpdateEvent turns a remaining time into a countdown label in the same two-unit format as the
 * bank tile, and rebuilds it only when the value changes.
 */
using UnityEngine;

public class UIEventItemSocial: UIEventItem
{
    public enum SocialType
    {
        facebook,
        twitter,
    };

    [SerializeField]
    private UILabel m_EventTimer;
    
    public GameObject m_complete;
    
    public UISprite m_sprite;

    private inTime m_time = new inTime();

    /// <summary>
    /// Starts at int.MinValue so that the first UpdateEvent with any other value builds the label.
    /// </summary>
    private int m_EventTime = int.MinValue;

    public override MyEventType Type
    {
        get
        {
            return MyEventType.socialevent;
        }
    }

    public void Init(SocialType socialType)
    {
        base.Init();
        switch (socialType)
        {
            case SocialType.facebook:
                m_sprite.spriteName = "fb_button";
                break;
            case SocialType.twitter:
                m_sprite.spriteName = "tw_button";
                break;
        }
    }

    public void UpdateEvent(int eventTime)
    {
        // Skipping unchanged values avoids rebuilding the localized string on each call; for
        // example, two calls with 120 rebuild the label once.
        if (m_EventTime != eventTime)
        {
            m_EventTime = eventTime;
            m_time.SetTime(m_EventTime);
            string label = string.Empty;
            if (m_time.day > 0)
            {
                label = m_time.day.ToString("00") + LocMan.GetStr("time_day") + " " +
                        m_time.hou.ToString("00") + LocMan.GetStr("time_hour");
            }
            else if (m_time.hou > 0)
            {
                label = m_time.hou.ToString("00") + LocMan.GetStr("time_hour") + " " +
                        m_time.min.ToString("00") + LocMan.GetStr("time_minute");
            }
            else
            {
                label = m_time.min.ToString("00") + LocMan.GetStr("time_minute") + " " +
                        m_time.sec.ToString("00") + LocMan.GetStr("time_second");
            }

            m_EventTimer.text = label;
        }
    }
}
