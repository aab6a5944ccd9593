/*
 * Tracks play sessions across app suspends and reports each finished one to statistics. A resume
 * within the timeout continues the current session. A longer gap reports the previous session, if
 * there is one, and starts a new one. Tick stamps the finish time, gold events add positive
 * income, and window-destroy events record when the last window closed. Suspend takes a snapshot
 * of train counts and idle time, and Store and Restore write and read all of this state under
 * fixed keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Drameren;

public class GameSessionManager : BaseManager, IStorable, ITickable
{
    /// <summary>
    /// Measured in seconds. If the gap since the last tick is shorter than this on resume, the
    /// session continues; otherwise a new one starts.
    /// </summary>
    private const long DEFAULT_SESSION_TIMEOUT = 600;

    /// <summary>
    /// These strings are the persisted names, and KEY_FINISH_TIME is stored as "suspend_time".
    /// Changing any string makes Restore miss values already saved, so they fall back to the
    /// GetLong defaults.
    /// </summary>
    private const string KEY_SESSION_ID = "sid";
    private const string KEY_START_TIME = "start_time";
    private const string KEY_START_LEVEL = "start_level";
    private const string KEY_START_SILVER = "start_silver";
    private const string KEY_START_GOLD = "start_gold";
    private const string KEY_INCOME_GOLD = "income_gold";
    private const string KEY_INCOME_PURCHASED_GOLD = "income_purchased_gold";
    private const string KEY_FINISH_TIME = "suspend_time";
    private const string KEY_SUSPEND_ACTIVE_TRAINS_COUNT = "suspend_active_trains_count";
    private const string KEY_SUSPEND_MAX_ACTIVE_TRAINS_COUNT = "suspend_max_active_trains_count";
    private const string KEY_SUSPEND_TOTAL_TRAINS_COUNT = "suspend_total_trains_count";
    private const string KEY_SUSPEND_LAST_WINDOW_DELTA_TIME = "suspend_last_window_delta_time";

    /// <summary>
    /// Train and window figures captured at suspend and sent with the session report. If a suspend
    /// happens outside the default location, the train counts keep their previous values.
    /// </summary>
    private long m_SuspendActiveTrainsCount = 0;
    private long m_SuspendMaxActiveTrainsCount = 0;
    private long m_SuspendTotalTrainsCount = 0;
    private long m_SuspendLastWindowDeltaTime = 0;

    public long CurrentSessionId
    {
        get { return m_SessionId; }
    }

    private long m_SessionId;
    private long m_SessionStartTime;
    private long m_SessionFinishTime;
    private long m_SessionStartLevel;
    private long m_SessionStartSilver;
    private long m_SessionStartGold;
    private long m_SessionIncomeGold;
    private long m_SessionIncomePurchasedGold;

    private long m_SessionTimeout = DEFAULT_SESSION_TIMEOUT;

    /// <summary>
    /// Unix seconds of the last window destruction. It is 0 until the first such event and is not
    /// persisted, so until then the idle delta equals the current Unix time.
    /// </summary>
    private long m_LastWindowCloseTime;

    /// <summary>
    /// Null when no GameManager exists; otherwise it is looked up from GameManager on every access.
    /// </summary>
    public static GameSessionManager Instance
    { get { return GameManager.Instance != null ? GameManager.Instance.GetManager<GameSessionManager>() : null; } }

    #region Overrides

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();

        // Runs the timeout check at startup. With a finish time of 0 the gap equals the current
        // Unix time, so a new session starts.
        OnSuspendExit();

        PlayerProfileManager profile = PlayerProfileManager.Instance;
        profile.OnGoldChange += PlayerProfileManager_OnGoldChanged;
        profile.OnPurchasedGoldChange += PlayerProfileManager_OnPurchasesGoldChanged;

        WindowsManager windows = WindowsManager.Instance;
        windows.OnLastWindowDestroy += Windowsmanager_OnLastWindowDestroy;
    }

    public override void OnPause(bool paused)
    {
        base.OnPause(paused);

        if (paused)
        {
            OnSuspendEnter();
        }
        else
        {
            OnSuspendExit();
        }
    }

    private void OnSuspendEnter()
    {
        // Train counts are resampled only in the default location; elsewhere the previous snapshot
        // is kept.
        if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
        {
            int activeTrains, maxActiveTrains, noSlotTrains, totalTrains;

            TransportManager transport = TransportManager.Instance;
            if (transport != null)
            {
                activeTrains = transport.Engines.Count(arg => arg.Type == TransportType.Train && arg.Occupied);
                maxActiveTrains = transport.ExploitController.GetSlotsCount(TransportType.Train);
                noSlotTrains = transport.Engines.Count(arg => arg.Type == TransportType.Train && arg.SlotSize == 0);
                totalTrains = transport.Engines.Count(arg => arg.Type == TransportType.Train);
            }
            else
            {
                activeTrains = 0;
                maxActiveTrains = 0;
                noSlotTrains = 0;
                totalTrains = 0;
            }

            m_SuspendActiveTrainsCount = activeTrains;
            // Trains with SlotSize 0 are added to the slot count. For example, 3 slots and 2
            // slotless trains give 5.
            m_SuspendMaxActiveTrainsCount = maxActiveTrains + noSlotTrains;
            m_SuspendTotalTrainsCount = totalTrains;
        }

        WindowsManager windowsManager = WindowsManager.Instance;
        // A value of 0 means a window was open or queued at suspend; otherwise it is the number of
        // seconds since the last window closed.
        if (windowsManager != null && windowsManager.IsAnyWindowExistsOrEqueued())
        {
            m_SuspendLastWindowDeltaTime = 0;
        }
        else
        {
            m_SuspendLastWindowDeltaTime = Tools.GetUnixTimeInSeconds() - m_LastWindowCloseTime;
        }
    }

    private void OnSuspendExit()
    {
        // Example: last tick at 1000 and resume at 1500 gives 500, which is below 600, so the
        // session continues. Resume at 1700 gives 700, so a new session starts.
        long suspendDuration = Tools.GetUnixTimeInSeconds() - m_SessionFinishTime;
        UnityEngine.Debug.LogFormat("GameSessionManager::OnSuspendExit suspendDuration={0}", suspendDuration);
        if (suspendDuration < m_SessionTimeout)
        {
            ContinueSession();
        }
        else
        {
            StartSession();
        }
    }

    #endregion

    #region Handlers

    private void PlayerProfileManager_OnGoldChanged(int delta)
    {
        // Only gains count as income; spending is ignored.
        if (delta > 0)
        {
            m_SessionIncomeGold += delta;
        }
    }

    private void PlayerProfileManager_OnPurchasesGoldChanged(int delta)
    {
        if (delta > 0)
        {
            m_SessionIncomePurchasedGold += delta;
        }
    }

    private void Windowsmanager_OnLastWindowDestroy(UIBaseWindow window)
    {
        m_LastWindowCloseTime = Tools.GetUnixTimeInSeconds();
    }

    #endregion

    #region Session

    private void StartSession()
    {
        UnityEngine.Debug.LogWarning("GameSessionManager::StartSession");

        PlayerProfileManager profile = PlayerProfileManager.Instance;

        // Session id 0 means no session has started yet, so nothing is reported. The end level and
        // currency come from the profile now, when the next session starts, not when the old one
        // went idle.
        if (m_SessionId > 0)
        {
            var statisticsManager = StatisticsManager.Instance;
            statisticsManager.ReportGameSession(
                m_SessionStartTime, m_SessionFinishTime,
                m_SessionStartLevel, profile.PlayerLevel,
                m_SessionStartSilver, profile.MoneyGame,
                m_SessionStartGold, profile.MoneyReal,
                m_SessionIncomeGold, m_SessionIncomePurchasedGold,
                m_SuspendActiveTrainsCount, m_SuspendMaxActiveTrainsCount, m_SuspendTotalTrainsCount, m_SuspendLastWindowDeltaTime
            );
        }

        // The new session begins with its finish time equal to its start time and its income
        // counters at zero. The suspend snapshot fields are left unchanged.
        m_SessionId++;
        m_SessionStartTime = Tools.GetUnixTimeInSeconds();
        m_SessionFinishTime = m_SessionStartTime;
        m_SessionStartLevel = profile.PlayerLevel;
        m_SessionStartSilver = profile.MoneyGame;
        m_SessionStartGold = profile.MoneyReal;
        m_SessionIncomeGold = 0;
        m_SessionIncomePurchasedGold = 0;
    }

    private void ContinueSession()
    {
        UnityEngine.Debug.LogWarning("GameSessionManager::ContinueSession");
    }

    #endregion

    /// <summary>
    /// Keeps the finish time at the latest tick, so it marks when the game last ran. OnSuspendExit
    /// measures the gap from this value.
    /// </summary>
    public void Tick(float deltaTime)
    {
        m_SessionFinishTime = Tools.GetUnixTimeInSeconds();
    }

    public void Store(Dictionary<string, object> data)
    {
        data[KEY_SESSION_ID] = m_SessionId;
        data[KEY_START_TIME] = m_SessionStartTime;
        data[KEY_FINISH_TIME] = m_SessionFinishTime;
        data[KEY_START_LEVEL] = m_SessionStartLevel;
        data[KEY_START_SILVER] = m_SessionStartSilver;
        data[KEY_START_GOLD] = m_SessionStartGold;
        data[KEY_INCOME_GOLD] = m_SessionIncomeGold;
        data[KEY_INCOME_PURCHASED_GOLD] = m_SessionIncomePurchasedGold;

        data[KEY_SUSPEND_ACTIVE_TRAINS_COUNT] = m_SuspendActiveTrainsCount;
        data[KEY_SUSPEND_MAX_ACTIVE_TRAINS_COUNT] = m_SuspendMaxActiveTrainsCount;
        data[KEY_SUSPEND_TOTAL_TRAINS_COUNT] = m_SuspendTotalTrainsCount;
        data[KEY_SUSPEND_LAST_WINDOW_DELTA_TIME] = m_SuspendLastWindowDeltaTime;
    }

    /// <summary>
    /// Always reports success. A missing session id or start time falls back to 0.
    /// </summary>
    public bool Restore(Dictionary<string, object> data)
    {
        m_SessionId = data.GetLong(KEY_SESSION_ID, 0);
        m_SessionStartTime = data.GetLong(KEY_START_TIME, 0);
        m_SessionFinishTime = data.GetLong(KEY_FINISH_TIME);
        m_SessionStartLevel = data.GetLong(KEY_START_LEVEL);
        m_SessionStartSilver = data.GetLong(KEY_START_SILVER);
        m_SessionStartGold = data.GetLong(KEY_START_GOLD);
        m_SessionIncomeGold = data.GetLong(KEY_INCOME_GOLD);
        m_SessionIncomePurchasedGold = data.GetLong(KEY_INCOME_PURCHASED_GOLD);
        m_SuspendActiveTrainsCount = data.GetLong(KEY_SUSPEND_ACTIVE_TRAINS_COUNT);
        m_SuspendMaxActiveTrainsCount = data.GetLong(KEY_SUSPEND_MAX_ACTIVE_TRAINS_COUNT);
        m_SuspendTotalTrainsCount = data.GetLong(KEY_SUSPEND_TOTAL_TRAINS_COUNT);
        m_SuspendLastWindowDeltaTime = data.GetLong(KEY_SUSPEND_LAST_WINDOW_DELTA_TIME);
        return true;
    }

    #region Debug

    /// <summary>
    /// Changes only the threshold, in seconds, used by the next resume check.
    /// </summary>
    public void SetSessionTimeout(long value)
    {
        m_SessionTimeout = value;
    }

    #endregion
}
