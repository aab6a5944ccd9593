using System;
using UnityEngine;

/// The player's display settings (timers, quarter names, messages), kept in PlayerPrefs.
public class GameSettingsManager : BaseManager
{
    private const string KEY_SHOW_CLOCK = "settings_show_clock";
    private const string KEY_SHOW_QUARTER = "settings_show_quarter";
    private const string KEY_SHOW_MESSAGES = "settings_show_messages";

    private bool m_ShowClockLock;

    public event Action<bool> ClockSettingChange;

    public event Action<bool> QuarterSettingChange;

    public event Action<bool> MessagesSettingChange;

    public static GameSettingsManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<GameSettingsManager>() : null; }
    }

    /// Whether timers are shown: the player's preference unless locked off (tutorials).
    public bool ShowClock
    {
        get { return ShowClockPreference && !m_ShowClockLock; }
    }

    public bool ShowClockPreference
    {
        get { return GetFlag(KEY_SHOW_CLOCK); }
        set { SetClock(() => SetFlag(KEY_SHOW_CLOCK, value)); }
    }

    public bool ShowClockLock
    {
        get { return m_ShowClockLock; }
        set { SetClock(() => m_ShowClockLock = value); }
    }

    public bool ShowQuarter
    {
        get { return GetFlag(KEY_SHOW_QUARTER); }
        set
        {
            if (SetFlag(KEY_SHOW_QUARTER, value) && QuarterSettingChange != null)
            {
                QuarterSettingChange(value);
            }
        }
    }

    public bool ShowMessages
    {
        get { return GetFlag(KEY_SHOW_MESSAGES); }
        set
        {
            if (SetFlag(KEY_SHOW_MESSAGES, value) && MessagesSettingChange != null)
            {
                MessagesSettingChange(value);
            }
        }
    }

    private void SetClock(Action change)
    {
        bool old = ShowClock;
        change();
        if (old != ShowClock && ClockSettingChange != null)
        {
            ClockSettingChange(ShowClock);
        }
    }

    private static bool GetFlag(string key)
    {
        return PlayerPrefs.GetInt(key, 1) != 0;
    }

    private static bool SetFlag(string key, bool value)
    {
        if (GetFlag(key) == value)
        {
            return false;
        }
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        return true;
    }
}
