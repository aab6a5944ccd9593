/*
 * Drives periodic game logic from frame time and catches registered objects up on time that passed
 * while the app was closed or paused. Objects are registered into two lists, shared and
 * per-location. Each one is wrapped in an accumulator that adds up deltas until its interval is
 * exceeded. Restore loads a saved shared timestamp and the current location's timestamp, and
 * OnInstanceStart then replays the elapsed seconds into both lists. Frame ticking in Update starts
 * only after Restore has run. Store saves the current time for the shared clock and for the
 * current location, together with cheat-detection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class LogicTimeManager : BaseManager, IStorable
{
    /// <summary>
    /// Wraps one registered object and hands it the summed time since its last tick instead of each
    /// single delta, so the object sees the full span that passed.
    /// </summary>
    private class TickableObjectAccumulator
    {
        private ITickable m_TickableObject;
        private float m_TickInterval;
        private float m_AccumulatedTime;

        public TickableObjectAccumulator(ITickable tickableObject, float tickInterval)
        {
            m_TickableObject = tickableObject;
            m_TickInterval = tickInterval;

            m_AccumulatedTime = 0f;
        }

        /// <summary>
        /// With a 1 s interval and 0.4 s deltas, the calls at 0.4 and 0.8 pass nothing on, and at
        /// 1.2 the object gets 1.2 and the sum goes back to zero, so no remainder is carried. With
        /// interval 0, any positive delta triggers a tick on that call.
        /// </summary>
        public void Tick(float deltaTime)
        {
            m_AccumulatedTime += deltaTime;

            if (m_AccumulatedTime > m_TickInterval)
            {
                m_TickableObject.Tick(m_AccumulatedTime);
                m_AccumulatedTime = 0f;
            }
        }
    }

    /// <summary>
    /// Looked up through GameManager on every access; nothing is cached here.
    /// </summary>
    public static LogicTimeManager Instance
    {
        get { return GameManager.Instance.GetManager<LogicTimeManager>(); }
    }

    public event Action<double> ServerTimeChange;
	public event Action<bool> ContractTimerEnabledChange;
    public event Action<bool> QuarterTimerEnabledChange;
    public event Action<bool> RouteTimerEnabledChange;
    public event Action<bool> MineTimerEnabledChange;

    /// <summary>
    /// Unix-second timestamps filled by Restore and used by OnInstanceStart to replay the time
    /// spent offline.
    /// </summary>
    private long m_SharedTimestampToRestoreTime = 0;
    private long m_CurrentLocationTimestampToRestoreTime = 0;
    private long m_ServerTime = 0;
    /// <summary>
    /// Set by Restore; until then Update ticks nothing.
    /// </summary>
    private bool m_Restored = false;

    /// <summary>
    /// Unix seconds taken at Init or at the last pause; resuming replays time from this point.
    /// </summary>
    private long m_pausedTimestamp;

    private CheaterDetector m_CheaterDetector = new CheaterDetector();

    private List<TickableObjectAccumulator> m_SharedObjects;
    private List<TickableObjectAccumulator> m_LocationObjects;

    private List<LocationTimestampInfo> m_LocationTimestamps = new List<LocationTimestampInfo>();

    public long ServerTime
    {
        get { return m_ServerTime; }
    }

    /// <summary>
    /// Values that are not newer are ignored, so the stored server time only moves forward and
    /// listeners hear only real advances. The cheat detector is told before the event is raised.
    /// </summary>
    public void SetServerTime(long value)
    {
        if (m_ServerTime < value)
        {
            m_ServerTime = value;
            CheaterDetector.HandleServerTimeChange(m_ServerTime);

            if (ServerTimeChange != null)
                ServerTimeChange((double)m_ServerTime);
        }
    }

    public CheaterDetector CheaterDetector
    {
        get { return m_CheaterDetector; }
    }

    public long CurrentDeltaTime
    {
        get { return m_CheaterDetector.DeltaTime; }
    }

    public long TotalCheatTime
    {
        get { return m_CheaterDetector.TotalCheatTime; }
    }

    //All timers backing

    private bool m_ContractTimerEnabled = true;
    /// <summary>
    /// Each timer flag starts enabled and raises its change event only when the value actually
    /// changes; the other three flags below work the same way.
    /// </summary>
    public bool ContractTimerEnabled
    {
        get { return m_ContractTimerEnabled; }
        set 
        {
            if (m_ContractTimerEnabled != value)
            {
                m_ContractTimerEnabled = value;
                if (ContractTimerEnabledChange != null)
                    ContractTimerEnabledChange(m_ContractTimerEnabled);
            }
        }
    }

    private bool m_QuarterTimerEnabled = true;
    public bool QuarterTimerEnabled
    {
        get { return m_QuarterTimerEnabled; }
        set
        {
            if (m_QuarterTimerEnabled != value)
            {
                m_QuarterTimerEnabled = value;
                if (QuarterTimerEnabledChange != null)
                    QuarterTimerEnabledChange(m_QuarterTimerEnabled);
            }
        }
    }

    private bool m_RouteTimerEnabled = true;
    public bool RouteTimerEnabled
    {
        get { return m_RouteTimerEnabled; }
        set
        {
            if (m_RouteTimerEnabled != value)
            {
                m_RouteTimerEnabled = value;
                if (RouteTimerEnabledChange != null)
                    RouteTimerEnabledChange(m_RouteTimerEnabled);
            }
        }
    }

    private bool m_MineTimerEnabled = true;
    public bool MineTimerEnabled
    {
        get { return m_MineTimerEnabled; }
        set
        {
            if (m_MineTimerEnabled != value)
            {
                m_MineTimerEnabled = value;
                if (MineTimerEnabledChange != null)
                    MineTimerEnabledChange(m_MineTimerEnabled);
            }
        }
    }

    /// <summary>
    /// Does work only in play mode. The accumulator lists are created here, so RegisterObject and
    /// RegisterObjectShared must not run before Init. Shared objects are caught up from the shared
    /// timestamp, and location objects from the current location's timestamp. Entries with interval
    /// 0 tick on every frame that has a positive delta.
    /// </summary>
    public override void Init()
    {
        if (Application.isPlaying)
        {
            m_CheaterDetector = new CheaterDetector();
            m_pausedTimestamp = Tools.GetUnixTimeInSeconds();
            m_SharedObjects = new List<TickableObjectAccumulator>();
            m_LocationObjects = new List<TickableObjectAccumulator>();

            RegisterObjectShared(LocationManager.Instance, 1f);
            RegisterObjectShared(TransportManager.Instance, 0);

            RegisterObjectShared(StatisticsManager.Instance, 1f);
            RegisterObjectShared(DeepLinkingManager.Instance, 1f);
            RegisterObjectShared(FyberManager.Instance, 1f);
            RegisterObjectShared(ServerPendingRewardManager.Instance, 1f);

            RegisterObject(TutorialManager.Instance, 0);

            RegisterObject(BankManager.Instance, 1f);
            RegisterObject(ContractManager.Instance, 1f);
            RegisterObject(CityScreenManager.Instance, 1f);
            RegisterObject(RouteManager.Instance, 1f);
            RegisterObject(BridgeManager.Instance, 1f);
            RegisterObject(CityReputationManager.Instance, 1f);
            RegisterObject(ConnectToSocialManager.Instance, 1f);
            RegisterObject(MapBuildingsManager.Instance, 1f);
            RegisterObject(MapQuartersManager.Instance, 1f);
            RegisterObject(MineManager.Instance, 1f);
            RegisterObject(ReputationEventManager.Instance, 1f);
            RegisterObject(NewOfferManager.Instance, 1f);
            RegisterObject(MapEventsManager.Instance, 1f);
            RegisterObject(ResearchManager.Instance, 1f);
            RegisterObject(LimitedPurchasesManager.Instance, 1f);
            RegisterObject(QuestManager.Instance, 1f);
            RegisterObject(GameSessionManager.Instance, 1f);
        }
    }

    /// <summary>
    /// Replays the time since the last save, using the timestamps that Restore prepared.
    /// </summary>
    public override void OnInstanceStart()
    {
        base.OnInstanceStart();

        RestoreTime(m_SharedTimestampToRestoreTime, m_CurrentLocationTimestampToRestoreTime);
    }

    public void RegisterObject(ITickable tickableObject, float tickInterval)
    {
        m_LocationObjects.Add(new TickableObjectAccumulator(tickableObject, tickInterval));
    }

    public void RegisterObjectShared(ITickable tickableObject, float tickInterval)
    {
        m_SharedObjects.Add(new TickableObjectAccumulator(tickableObject, tickInterval));
    }

    /// <summary>
    /// Location objects are ticked before shared ones on each frame.
    /// </summary>
    private void Update()
    {
        if (!GameManager.Instance.IsInitialized)
        {
            return;
        }

        if (m_Restored)
        {
            for (int i = 0, count = m_LocationObjects.Count; i < count; ++i)
                m_LocationObjects[i].Tick(Time.deltaTime);

            for (int i = 0, count = m_SharedObjects.Count; i < count; ++i)
                m_SharedObjects[i].Tick(Time.deltaTime);
        }
    }

    /// <summary>
    /// On resume, both lists are caught up by the seconds spent paused, using the same pause
    /// timestamp for shared and location time.
    /// </summary>
    public override void OnPause(bool paused)
    {
        base.OnPause(paused);

        if (GameManager.Instance == null || !GameManager.Instance.IsInitialized)
            return;

        if (paused)
        {
            this.m_pausedTimestamp = Tools.GetUnixTimeInSeconds();
        }
        else
        {
            RestoreTime(m_pausedTimestamp, m_pausedTimestamp);
        }
    }

    /// <summary>
    /// Elapsed time is whole seconds between Unix timestamps. A zero or negative span skips ticking
    /// but is still reported to the cheat detector. Each accumulator gets the whole span in one
    /// call, so 3600 s offline gives each object a single Tick of at least 3600 whenever that
    /// exceeds its interval.
    /// </summary>
    void RestoreTime(long storedSharedTimestamp, long storedLocationTimestamp)
    {
        var currentUnixTimestamp = Tools.GetUnixTimeInSeconds();

        var elapsedTimeShared = currentUnixTimestamp - storedSharedTimestamp;
        var elapsedTimeLocation = currentUnixTimestamp - storedLocationTimestamp;

        if (elapsedTimeShared > 0f)
        {
            var elapsedTimeSharedSeconds = (float)elapsedTimeShared;

            foreach (var gObject in m_SharedObjects)
            {
                gObject.Tick(elapsedTimeSharedSeconds);
            }
        }

        if(elapsedTimeLocation > 0f)
        {
            var elapsedTimeLocationSeconds = (float)elapsedTimeLocation;

            foreach (var gObject in m_LocationObjects)
            {
                gObject.Tick(elapsedTimeLocationSeconds);
            }
        }

        CheaterDetector.HandleSuspendExit(elapsedTimeShared);
    }

    /// <summary>
    /// Replaces any entry for the current location, so the list holds one timestamp per location.
    /// The save's keys are then merged into gameData, overwriting keys with the same names.
    /// </summary>
    public void Store(Dictionary<string, object> gameData)
    {
        var curTimestamp = Tools.GetUnixTimeInSeconds();
        var currentLocationItemId = GameManager.LocationItemId;

        m_LocationTimestamps.RemoveAll(arg => arg.m_LocationItemId == currentLocationItemId);
        m_LocationTimestamps.Add(new LocationTimestampInfo(currentLocationItemId, curTimestamp));

        var save = new LogicTimeManagerSave(curTimestamp, m_LocationTimestamps, m_CheaterDetector.Store());
        var saveJsonObject = save.ToJsonObject();
        foreach(var kvp in saveJsonObject)
        {
            gameData[kvp.Key] = kvp.Value;
        }
    }

    /// <summary>
    /// If parsing fails, the method falls back to the current time, no location timestamps and
    /// zeroed cheat data, so nothing gets replayed. It returns true on both paths.
    /// </summary>
    public bool Restore(Dictionary<string, object> jsonObject)
    {
        LogicTimeManagerSave save;
        if (!LogicTimeManagerSave.TryParseJsonObject(jsonObject, out save))
        {
            Debug.LogWarning("LogicTimeManager::Restore: Parsing save object failed. Using default values");
            save = new LogicTimeManagerSave(Tools.GetUnixTimeInSeconds(), new List<LocationTimestampInfo>(0), new CheaterDetectorSave(0L, 0L));
        }

        var currentLocationItemId = GameManager.LocationItemId;
        // The location restore time is the saved entry if there is one. Without an entry, the
        // default location falls back to the shared timestamp, and any other location uses the
        // current time, which gives zero elapsed time.
        var locationTimestampInfo = save.m_LocationTimestamps.FirstOrDefault(arg => arg.m_LocationItemId == currentLocationItemId);
        var locationRestoreTimestamp = locationTimestampInfo != null ? locationTimestampInfo.m_Timestamp :
            currentLocationItemId == Location.DEFAULT_ITEM_ID ? save.m_SharedTimestamp : Tools.GetUnixTimeInSeconds();


        m_LocationTimestamps = save.m_LocationTimestamps;
        m_SharedTimestampToRestoreTime = save.m_SharedTimestamp;
        m_CurrentLocationTimestampToRestoreTime = locationRestoreTimestamp;
        m_CheaterDetector.Restore(save.m_CheatSave);
        
        m_Restored = true;

        return true;
    }

    /// <summary>
    /// Once the entry is removed, Restore treats that location as having no saved timestamp.
    /// </summary>
    public void ResetLocationData(int locationItemId)
    {
        this.m_LocationTimestamps.RemoveAll(arg => arg.m_LocationItemId == locationItemId);
    }
}

/// <summary>
/// One saved Unix-second timestamp per location item id, written with short keys.
/// </summary>
public class LocationTimestampInfo
{
    const string KEY_LOC_ITEM_ID = "loc_item_id";
    const string KEY_TIMESTAMP = "ts";

    public int m_LocationItemId;
    public long m_Timestamp;

    public LocationTimestampInfo(int locationItemId, long timestamp)
    {
        this.m_LocationItemId = locationItemId;
        this.m_Timestamp = timestamp;
    }

    public Dictionary<string, object> ToJsonObject()
    {
        var serializedObject = new Dictionary<string, object>();
        serializedObject.Add(KEY_LOC_ITEM_ID, m_LocationItemId);
        serializedObject.Add(KEY_TIMESTAMP, m_Timestamp);

        return serializedObject;
    }

    /// <summary>
    /// Keys are read by direct indexing, so a missing key throws. Convert accepts any numeric type
    /// whose value fits the target.
    /// </summary>
    public static LocationTimestampInfo ParseJsonObject(Dictionary<string, object> jsonObject)
    {
        var locationItemId = Convert.ToInt32(jsonObject[KEY_LOC_ITEM_ID]);
        var timestamp = Convert.ToInt64(jsonObject[KEY_TIMESTAMP]);
        return new LocationTimestampInfo(locationItemId, timestamp);
    }
}
