/*
 * Tracks the reputation a player earns in cities during a weekly server-run event, uploads it in
 * batches and fetches per-city leaderboards. Reputation reported by each city goes first into a
 * stored buffer of day buckets, then into a sent snapshot while an upload is pending, and after a
 * successful upload into the collected totals, so a city's local score is the sum of all three
 * stages. Leaderboard requests batch city IDs in a pending list, with at most one request in
 * flight, and each response replaces the cached leaderboard for those cities. The first successful
 * response marks the manager initialized, which starts the timed upload loop in Tick, and a change
 * of week ID resets the per-week state. Pending leaderboard rewards are kept in a list that
 * creates or removes a HUD shield widget, and Store/Restore persist everything through
 * string-keyed dictionaries.
 */
using Drameren;
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReputationEventManager : BaseManager, IStorable, ITickable
{
    public event Action<float> OnRemainingEventTimeChange;
    public event Action<int> OnEventDataUpdatedChange; 

    /// <summary>
    /// Reached through GameManager; returns null while GameManager.Instance is null, so callers at
    /// startup or shutdown must handle null.
    /// </summary>
    public static ReputationEventManager Instance
    {
        get
        {
            return GameManager.Instance != null ? GameManager.Instance.GetManager<ReputationEventManager>() : null;
        }
    }

    /// <summary>
    /// Delay in seconds between upload attempts, used after every save attempt and every upload
    /// result.
    /// </summary>
    private const float m_RepeatSendingDelay = 30f;
    private const float m_RepeatSendingDelayError = 30f;
    private const float m_RepeatSendingDelayErrorFast = 5f;
    public const float m_DataLifeTime = 30f;

    /// <summary>
    /// Unix seconds taken from the last successful leaderboard response; Restore derives the
    /// remaining time from it.
    /// </summary>
    public long m_FinishEventTime;
    public long m_StartEventTime;
    /// <summary>
    /// Seconds left in the event, counted down by Tick. A value of zero or below means the event
    /// has ended or no event is known.
    /// </summary>
    public float m_RemainingEventTime;
    /// <summary>
    /// Snapshot being uploaded; null when no upload is pending. It is kept after a failed upload so
    /// the same amounts are sent again.
    /// </summary>
    private ReputationEventData m_SendedReputation;
    /// <summary>
    /// Reputation gathered since the last snapshot was taken; its m_Data_ID is one more than that
    /// of the snapshot taken from the previous buffer.
    /// </summary>
    private ReputationEventData m_StoredReputation;
    /// <summary>
    /// Per-city totals of the sent snapshot, built just before each upload and merged into the
    /// collected totals only when the upload succeeds.
    /// </summary>
    private Dictionary<int, long> m_StoredCitysReputation = new Dictionary<int, long>();
    /// <summary>
    /// Per-city amounts the server has accepted during the current week; cleared when the week ID
    /// changes.
    /// </summary>
    public Dictionary<int, long> m_CollectedReputationForEvent = new Dictionary<int, long>();
    /// <summary>
    /// Set by the first successful leaderboard response and cleared when the event timer runs out;
    /// uploads are scheduled only while it is true.
    /// </summary>
    public bool m_Initialized;
    /// <summary>
    /// These flags block new requests of the same kind while one is in flight, and they pause the
    /// matching countdowns in Tick.
    /// </summary>
    public bool m_WaitingForSaveCommandResponce;
    public bool m_WaitingForGetCommandResponce;
    public float m_RepeatDelaySaveCommand;
    public float m_RepeatDelayGetCommand;
    /// <summary>
    /// Level sent with every upload: the current level on a fresh or restored save, and the lowest
    /// level recorded in the buffer after a week reset.
    /// </summary>
    private int m_PlayerLevelOnStartEvent;
    /// <summary>
    /// Week IDs come from the server; 0 means no week is known yet, so the first response never
    /// triggers a week reset.
    /// </summary>
    private long m_LastWeekID;
    private long m_CurrentWeekID;

    /// <summary>
    /// Cached leaderboards holding at most one entry per city ID, because the response handler
    /// removes the old entry before adding the new one.
    /// </summary>
    public List<ReputationEventCityData> m_TopPlayersData = new List<ReputationEventCityData>();

    /// <summary>
    /// City IDs waiting for a leaderboard request. Contains checks keep them unique, and a response
    /// removes only the IDs it carried.
    /// </summary>
    private List<int> m_SendedCityIDs = new List<int>();

    /// <summary>
    /// Player counts for the event only with a shared or Facebook ID and no time-cheat or other
    /// ban; otherwise uploads are skipped and the player's own leaderboard score is not raised.
    /// </summary>
    public bool m_PlayerInvolvedInEvent()
    {
        return PlayerProfileManager.Instance.IsSharedOrFacebookUserIdDefined() && !PlayerProfileManager.Instance.IsBannedForTimeCheating() && !PlayerProfileManager.Instance.BanInfo.IsBanned();
    }

    /// <summary>
    /// The three stages never hold the same reputation twice, because the buffer becomes the
    /// snapshot and the snapshot is cleared when it is added to the collected totals. Example:
    /// collected 100, buffer 20, snapshot 5 gives 125.
    /// </summary>
    public long GetReputationByCityID(int cityID)
    {
        long size = 0;
        if (m_CollectedReputationForEvent.ContainsKey(cityID))
        {
            size += m_CollectedReputationForEvent[cityID];
        }
        if (m_StoredReputation != null)
        {
            size += m_StoredReputation.GetReputationByCityID(cityID);
        }
        if (m_SendedReputation != null)
        {
            size += m_SendedReputation.GetReputationByCityID(cityID);
        }
        return size;
    }

    /// <summary>
    /// Sets every cached leaderboard to expire ten seconds in the past, so the next lookup sees it
    /// as stale and requests it again.
    /// </summary>
    void ExpireAllData()
    {
        for (int i = 0; i < m_TopPlayersData.Count; i++)
        {
            m_TopPlayersData[i].m_ExpirationTime = Tools.GetUnixTimeInSeconds(DateTime.UtcNow.AddSeconds(-10));
        }
    }

    /// <summary>
    /// Runs only in the default location (DEFAULT_ITEM_ID or 0). Queues every available city whose
    /// cached leaderboard is missing or expired, then sends one batched request.
    /// </summary>
    void GetAllAvailableCityReputation()
    {
        if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID && GameManager.LocationItemId != 0)
        {
            return;
        }

        List<CityScreenLogic> listCitys = CityScreenManager.Instance.m_cities.Where(x => x.CityLogic.IsAvailable).ToList();
        List<ReputationEventCityData> cashedData = new List<ReputationEventCityData>();

        if (listCitys == null || listCitys.Count == 0)
        {  
            return;
        }
        long current_time = Tools.GetUnixTimeInSeconds(System.DateTime.UtcNow);

        for (int i = 0; i < listCitys.Count; i++)
        {
            int city_id = listCitys[i].CityLogic.ItemData.m_itemId;
            ReputationEventCityData data = m_TopPlayersData.FirstOrDefault(x => x.m_CityID == city_id);

            if (data == null || data.m_ExpirationTime < current_time)
            {
                if (!m_SendedCityIDs.Contains(city_id))
                {
                    m_SendedCityIDs.Add(city_id);

                }
            }
            else
            {
                cashedData.Add(data);
            }
        }
        // A request is needed as soon as any city lacks fresh data. Example: 5 available cities
        // with 3 fresh entries gives 5 != 3, so the 2 queued IDs are requested.
        if (listCitys.Count != cashedData.Count)
        {
            SendGetRatingReputationEventCommand();
        }
    }

    UIHUDShieldController m_RewardShieldController = null;

    /// <summary>
    /// A shield is created only in the default location, and an existing controller registered for
    /// this manager is reused before a new one is made.
    /// </summary>
    void CreateRewardShield()
    {
        if (m_RewardShieldController == null)
        {
            if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID || GameManager.LocationItemId == 0)
            {
                m_RewardShieldController = GUIManager.Instance.LeftHud.ShieldPanel.GetController(this);
                if (m_RewardShieldController == null)
                {
                    m_RewardShieldController = GUIManager.Instance.LeftHud.ShieldPanel.CreateShield(this);
                }
            }
        }
        
    }

    /// <summary>
    /// Runs whatever the location, so leaving the default location with no pending rewards still
    /// clears the cached controller.
    /// </summary>
    void RemoveRewardShield()
    {
        GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(this);
        m_RewardShieldController = null;
    }

    /// <summary>
    /// Does nothing when no IDs are queued or a request is already pending; GerRatingFromServer
    /// clears the pending flag when the request completes.
    /// </summary>
    void SendGetRatingReputationEventCommand()
    {
        if (m_SendedCityIDs.Count == 0 || m_WaitingForGetCommandResponce)
        {
            return;
        }
        m_WaitingForGetCommandResponce = true;
        GetRatingReputationEventCommand getRatingReputationEventCommand = new GetRatingReputationEventCommand(m_SendedCityIDs);
        getRatingReputationEventCommand.Completed += GerRatingFromServer;
        ServerCommandTransport.Instance.EnqueueCommand(getRatingReputationEventCommand);
    }

    /// <summary>
    /// Returns the cached leaderboard even when it is stale, after queuing a refresh. Returns null
    /// for city 0, or when the city's entry is stale and a request for it is already queued.
    /// </summary>
    public ReputationEventCityData GetPlayerDataByCityID(int city_id)
    {
        if (city_id == 0)
        {
            return null;
        }

        ReputationEventCityData cityData = m_TopPlayersData.FirstOrDefault(x => x.m_CityID == city_id);
        long currentTime = Tools.GetUnixTimeInSeconds(System.DateTime.UtcNow);
               
        long currenCityReputation = GetReputationByCityID(city_id);
        string current_player_userID = PlayerProfileManager.Instance.UserId;

        if (cityData == null || cityData.m_ExpirationTime < currentTime)
        {
            // Returning here while a request is pending keeps the same city from being queued
            // twice, but it also hides any stale data the cache still has.
            if (m_SendedCityIDs.Contains(city_id))
            {
                return null;
            }
            m_SendedCityIDs.Add(city_id);
            SendGetRatingReputationEventCommand();
        }

        if (cityData != null)
        {
            ReputationEventPlayerData currentPlayerData = cityData.m_TopDataList.FirstOrDefault(x => x.m_UserID == current_player_userID);
            // Raises the player's own entry to the local total so that reputation not yet accepted
            // by the server shows at once. Example: server score 100, local total 125, so the
            // entry becomes 125. It is never lowered.
            if (currentPlayerData != null && m_PlayerInvolvedInEvent() && currentPlayerData.m_Score < currenCityReputation)
            {
                currentPlayerData.m_Score = currenCityReputation;
            }

            // Sorted again after the score is raised so the player's rank reflects it; the lists
            // are replaced with new sorted lists on every call.
            cityData.m_TopDataList = cityData.m_TopDataList.OrderByDescending(x => x.m_Score).ToList();
            cityData.m_TopDataListPastWeek = cityData.m_TopDataListPastWeek.OrderByDescending(x => x.m_Score).ToList();
            cityData.m_TopFriendsList = cityData.m_TopFriendsList.OrderByDescending(x => x.m_Score).ToList();
        }
        return cityData;
    }

    /// <summary>
    /// Handles the leaderboard response. A week ID of 0 counts as a failure even when the command
    /// succeeded.
    /// </summary>
    void GerRatingFromServer(ServerCommand sender)
    {
        GetRatingReputationEventCommand getRatingReputationEventCommand = sender as GetRatingReputationEventCommand;
        m_WaitingForGetCommandResponce = false;
        if (getRatingReputationEventCommand.Succeeded  && getRatingReputationEventCommand.m_CurrentWeek != 0)
        {
            // Only the IDs carried by this command are removed, so cities queued while it was in
            // flight stay queued for the follow-up request.
            m_SendedCityIDs.RemoveAll(x => getRatingReputationEventCommand.m_SendedCityIDs.Contains(x));

            // A new week ID, with a previous week already known, resets the week: buffer days
            // before the new start are dropped, the snapshot and collected totals are discarded,
            // and the upload level is recomputed.
            if (m_CurrentWeekID != getRatingReputationEventCommand.m_CurrentWeek && m_CurrentWeekID != 0)
            {
                if (m_StoredReputation == null)
                {
                    m_StoredReputation = new ReputationEventData();
                }
                m_StoredReputation.RemoveOutdatedData(getRatingReputationEventCommand.m_StartTime);
                m_StoredReputation.m_Data_ID = 0;
                m_CollectedReputationForEvent.Clear();
                // Takes the lowest of the current level and the levels recorded in the remaining
                // day buckets.
                m_PlayerLevelOnStartEvent = m_StoredReputation.GetPlayerLevel();
                m_SendedReputation = null;
                Debug.LogError(string.Format("ReputationEventManager:RESET_WEEK m_CurrentWeekID={0} command.m_CurrentWeek={1}", m_CurrentWeekID,getRatingReputationEventCommand.m_CurrentWeek));
            }
            m_CurrentWeekID = getRatingReputationEventCommand.m_CurrentWeek;
            m_FinishEventTime = getRatingReputationEventCommand.m_EndTime;
            m_StartEventTime = getRatingReputationEventCommand.m_StartTime;
            m_RemainingEventTime = getRatingReputationEventCommand.m_LeftTime;
            for (int i = 0; i < getRatingReputationEventCommand.m_CityData.Count; i++)
            {
                // Replaces the city's entry and notifies listeners once per city in the response.
                m_TopPlayersData.RemoveAll(x => x.m_CityID == getRatingReputationEventCommand.m_CityData[i].m_CityID);
                m_TopPlayersData.Add(getRatingReputationEventCommand.m_CityData[i]);
                if (OnEventDataUpdatedChange != null)
                {
                    OnEventDataUpdatedChange(getRatingReputationEventCommand.m_CityData[i].m_CityID);
                }
            }
            // The first successful response uploads at once instead of waiting for the countdown
            // in Tick.
            if (!m_Initialized)
            {
                m_Initialized = true;
                SaveDataToServer();
            }
            // Sends a follow-up request for cities queued while this one was pending.
            if (m_SendedCityIDs.Count > 0)
            {
                SendGetRatingReputationEventCommand();
            }
            if (m_SendedCityIDs.Count == 0 && m_LastWeekID != getRatingReputationEventCommand.m_PreviousWeek)
            {
                m_LastWeekID = getRatingReputationEventCommand.m_PreviousWeek;
            }
        }
        else
        {
            // On failure Tick retries after 5 seconds before the first success and after 30
            // seconds afterwards; the queued IDs stay in the list for the retry.
            if (!m_Initialized)
            {
                m_RepeatDelayGetCommand = 5f;
            }
            else
            {
                m_RepeatDelayGetCommand = 30;
            }
        }
    }

    /// <summary>
    /// Uploads only when no upload is pending, the countdown has run out and the player takes part.
    /// With no pending snapshot the buffer becomes the snapshot; a snapshot left by a failed upload
    /// is sent again with totals rebuilt from it.
    /// </summary>
    void SaveDataToServer()
    {
        if (!m_WaitingForSaveCommandResponce && m_RepeatDelaySaveCommand <= 0f && m_PlayerInvolvedInEvent())
        {
            if (m_SendedReputation == null)
            {
                if (m_StoredReputation != null && m_StoredReputation.m_DaysData.Count != 0)
                {
                    // Days that ended before the event started are dropped before sending, so
                    // earlier weeks are not counted.
                    m_StoredReputation.RemoveOutdatedData(m_StartEventTime);
                    m_SendedReputation = m_StoredReputation;
                    m_StoredCitysReputation = new Dictionary<int, long>();
                    m_SendedReputation.GetCityReputationDict(m_StoredCitysReputation);
                    m_StoredReputation = new ReputationEventData();
                    m_StoredReputation.m_Data_ID = m_SendedReputation.m_Data_ID+1;
                }
            }
            else
            {
                m_StoredCitysReputation = new Dictionary<int, long>();
                m_SendedReputation.GetCityReputationDict(m_StoredCitysReputation);
            }

            // When there are no per-city amounts there is nothing to send, and the snapshot is
            // dropped.
            if (m_StoredCitysReputation.Count != 0)
            {
                m_WaitingForSaveCommandResponce = true;
                SaveReputationEventCommand saveCommand = new SaveReputationEventCommand(m_PlayerLevelOnStartEvent, m_StoredCitysReputation);
                saveCommand.Completed += OnSendedReputationCompleted;
                ServerCommandTransport.Instance.EnqueueCommand(saveCommand);
            }
            else
            {
                m_SendedReputation = null;
            }

        }
        // The delay is reset even when the guard fails, so Tick tries again 30 seconds later.
        m_RepeatDelaySaveCommand = m_RepeatSendingDelay;
    }

    /// <summary>
    /// On success the sent totals are added to the collected totals and the snapshot is cleared.
    /// Example: collected {3:100} plus sent {3:25, 7:10} gives {3:125, 7:10}. On failure the
    /// snapshot is kept for the next attempt.
    /// </summary>
    void OnSendedReputationCompleted(ServerCommand sender)
    {
        SaveReputationEventCommand save_command = sender as SaveReputationEventCommand;
        if (save_command.Succeeded)
        {
            m_SendedReputation = null;
            foreach (var item in m_StoredCitysReputation)
            {
                if (m_CollectedReputationForEvent.ContainsKey(item.Key))
                {
                    m_CollectedReputationForEvent[item.Key] += item.Value;
                }
                else
                {
                    m_CollectedReputationForEvent.Add(item.Key, item.Value);
                }
            }
            m_StoredCitysReputation = new Dictionary<int, long>();
            m_RepeatDelaySaveCommand = m_RepeatSendingDelay;
        }
        else
        {
            m_RepeatDelaySaveCommand = m_RepeatSendingDelay;
        }
        m_WaitingForSaveCommandResponce = false;
    }


    /// <summary>
    /// The leaderboard retry countdown runs whether or not the manager is initialized, and it
    /// pauses while a request is pending.
    /// </summary>
    public void Tick(float deltaTime)
    {
        if (!m_WaitingForGetCommandResponce && m_RepeatDelayGetCommand > 0f)
        {
            m_RepeatDelayGetCommand -= deltaTime;
            if (m_RepeatDelayGetCommand <= 0f)
            {
                SendGetRatingReputationEventCommand();
            }
        }
        // Before initialization only the event timer runs and no uploads take place; listeners get
        // the remaining time clamped at zero.
        if (!m_Initialized)
        {
            if (m_RemainingEventTime > 0f)
            {
                m_RemainingEventTime -= deltaTime;
                if (m_RemainingEventTime <= 0f)
                {
                    ExpireAllData();
                }
                if (OnRemainingEventTimeChange != null)
                {
                    OnRemainingEventTimeChange(Mathf.Max(m_RemainingEventTime, 0f));
                }
            }
            return;
        }
        // When the timer runs out after initialization, caches expire and the manager drops back
        // to uninitialized, which stops uploads until a new leaderboard response arrives.
        if (m_RemainingEventTime > 0f)
        {
            m_RemainingEventTime -= deltaTime;
            if (OnRemainingEventTimeChange != null)
            {
                OnRemainingEventTimeChange(Mathf.Max(m_RemainingEventTime, 0f));
            }
            if (m_RemainingEventTime <= 0f)
            {
                ExpireAllData();
                m_Initialized = false;
                return;
            }
        }

        // The upload countdown pauses while an upload is pending and fires SaveDataToServer once
        // it reaches zero.
        if (!m_WaitingForSaveCommandResponce && m_RepeatDelaySaveCommand > 0f)
        {
            m_RepeatDelaySaveCommand -= deltaTime;
            if (m_RepeatDelaySaveCommand <= 0f)
            {
                SaveDataToServer();
            }
        }
    }

    /// <summary>
    /// The snapshot and the buffer are written only when present. Leaderboards with an empty stored
    /// form are left out.
    /// </summary>
    public void Store(Dictionary<string, object> gameData)
    {
        if (m_SendedReputation != null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            m_SendedReputation.Store(data);
            gameData.Add("SendedReputation", data);
        }

        if (m_StoredReputation != null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            m_StoredReputation.Store(data);
            gameData.Add("StoredReputation", data);
        }

        if (m_TopPlayersData != null)
        {
            List<object> list = new List<object>();

            foreach (var item in m_TopPlayersData)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                item.Store(data);
                if (data.Count > 0)
                {
                    list.Add(data);
                }
            }
            gameData.Add("TopPlayersData", list);
        }
        gameData.Add("LastWeekID", m_LastWeekID);
        gameData.Add("CurrentWeekID", m_CurrentWeekID);
        gameData.Add("PlayerLevelOnStartEvent", m_PlayerLevelOnStartEvent);
        // Written with int keys; Restore reads the keys back with int.Parse and the values by
        // parsing their string form.
        gameData.Add("CollectedReputationForEvent", m_CollectedReputationForEvent);
        gameData.Add("FinishEventTime", m_FinishEventTime);
        gameData.Add("StartEventTime", m_StartEventTime);
    }

    /// <summary>
    /// With null data the state is reset to defaults, the city subscriptions are rebuilt, and false
    /// is returned.
    /// </summary>
    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            m_CollectedReputationForEvent = new Dictionary<int, long>();
            m_PlayerLevelOnStartEvent = 1;
            m_SendedReputation = new ReputationEventData();
            m_StoredReputation = new ReputationEventData();
            m_FinishEventTime = 0;
            m_StartEventTime = 0;
            m_TopPlayersData = new List<ReputationEventCityData>();
            m_RemainingEventTime = 0f;
            DisconnectFromCities();
            ConnectToCities();
            return false;
        }

        Dictionary<string, object> collectedReputation = gameData.GetData("CollectedReputationForEvent");
        if (collectedReputation != null)
        {
            foreach (var item in collectedReputation)
            {
                // Entries are added to the existing dictionary without clearing it first, so a key
                // that is already present makes Dictionary.Add throw.
                m_CollectedReputationForEvent.Add(int.Parse(item.Key), long.Parse(item.Value.ToString()));
            }
        }
        // Falls back to the current player level when none was saved.
        m_PlayerLevelOnStartEvent = gameData.GetInt("PlayerLevelOnStartEvent", PlayerProfileManager.Instance.PlayerLevel);

        Dictionary<string, object> dataSaved = gameData.GetData("SendedReputation");
        if (dataSaved != null)
        {
            m_SendedReputation = new ReputationEventData();
            m_SendedReputation.Restore(dataSaved);
        }

        Dictionary<string, object> dataStored = gameData.GetData("StoredReputation");
        if (dataStored != null)
        {
            m_StoredReputation = new ReputationEventData();
            m_StoredReputation.Restore(dataStored);
        }


        m_TopPlayersData = new List<ReputationEventCityData>();
        List<object> list = gameData.GetList("TopPlayersData");
        if (list != null)
        {
            foreach (var item in list)
            {
                Dictionary<string, object> data = item as Dictionary<string, object>;
                if (data != null)
                {
                    ReputationEventCityData cityData = new ReputationEventCityData();
                    // Entries whose Restore returns false are dropped.
                    if (cityData.Restore(data))
                    {
                        m_TopPlayersData.Add(cityData);
                    }
                }
            }
        }

        m_FinishEventTime = gameData.GetLong("FinishEventTime", 0);
        m_StartEventTime = gameData.GetLong("StartEventTime", 0);
        m_LastWeekID = gameData.GetLong("LastWeekID", 0);
        m_CurrentWeekID = gameData.GetLong("CurrentWeekID", 0);

        DateTime time = DateTime.UtcNow;
        long currentTime = Tools.GetUnixTimeInSeconds(time);

        // Example: finish 1000 and now 940 gives 60 seconds left. A finish time in the past gives
        // a negative value, which Tick treats as ended. m_Initialized is not restored, so uploads
        // wait for a new leaderboard response.
        m_RemainingEventTime = m_FinishEventTime - currentTime;
        // Unsubscribing first keeps repeated Restore calls from attaching the handler twice;
        // removing a handler that was never attached to a C# event does nothing.
        DisconnectFromCities();
        ConnectToCities();
        return true;
    }

    void ConnectToCities()
    {
        foreach (var item in CityScreenManager.Instance.m_cities)
        {
            item.OnAddReputation += OnAddReputation;
        }
    }

    void DisconnectFromCities()
    {
        foreach (var item in CityScreenManager.Instance.m_cities)
        {
            item.OnAddReputation -= OnAddReputation;
        }
    }

    /// <summary>
    /// Every city reputation gain goes into today's bucket of the buffer, creating the buffer if
    /// needed.
    /// </summary>
    void OnAddReputation(CityScreenLogic city, int amount)
    {
        if (m_StoredReputation == null)
        {
            m_StoredReputation = new ReputationEventData();
        }
        m_StoredReputation.AddReputation(city.m_item.m_itemId, city.m_level, amount);
    }

    /// <summary>
    /// On resume, leaderboards that expired in the background are requested again.
    /// </summary>
    public override void OnPause(bool paused)
    {
        base.OnPause(paused);
        if (paused)
        {
            return;
        }
        GetAllAvailableCityReputation();
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        GetAllAvailableCityReputation();
    }

    private List<ServerPendingRewardReputationLeaderboard> m_PendingServerRewards = new List<ServerPendingRewardReputationLeaderboard>();

    public List<ServerPendingRewardReputationLeaderboard> PendingServerRewards
    {
        get
        {
            return m_PendingServerRewards;
        }
    }

    /// <summary>
    /// Replaces any reward with the same ID and adds it again only if the reward manager still
    /// accepts it, then updates the shield.
    /// </summary>
    public void RegisterPendingReward(ServerPendingRewardReputationLeaderboard reward)
    {
        PendingServerRewards.RemoveAll((ServerPendingRewardReputationLeaderboard arg) => arg.Id == reward.Id);

        if (ServerPendingRewardManager.Instance.IsRewardAccepable(reward.Id))
        {
            PendingServerRewards.Add(reward);
        }
        RefreshRewardShield();
    }

    /// <summary>
    /// The reward is removed from the list even when it is no longer acceptable; the payout and the
    /// server acceptance happen only when it is.
    /// </summary>
    public void AcceptPendingReward(long pendingRewardId)
    {
        var reward = PendingServerRewards.FirstOrDefault((ServerPendingRewardReputationLeaderboard arg) => arg.Id == pendingRewardId);
        if (reward != null)
        {
            PendingServerRewards.Remove(reward);
            if (ServerPendingRewardManager.Instance.IsRewardAccepable(reward.Id))
            {
                Drameren.Tools.Deposit(reward.Pay, GameTransactionContextType.reputation, 0, true, Location.DEFAULT_ITEM_ID);
                ServerPendingRewardManager.Instance.AcceptServerPendingReward(reward);
            }
        }
        //если их будет больше 0 то виджет будет уже создан 
        //в противном случае удаляем виджет щита
        RefreshRewardShield();
    }

    void RefreshRewardShield()
    {
        //если их будет больше 0 то виджет будет уже создан 
        //в противном случае удаляем виджет щита
        if (m_PendingServerRewards.Count > 0)
        {
            CreateRewardShield();
        }
        else
        {
            RemoveRewardShield();
        }
    }
}

/// <summary>
/// Reputation grouped by day: each key is the Unix time of the end of a UTC day (23:59:59).
/// m_Data_ID numbers successive buffers.
/// </summary>
[Serializable]
public class ReputationEventData : IStorable
{
    public int m_Data_ID;
    public Dictionary<long, ReputationEventDataDay> m_DaysData = new Dictionary<long, ReputationEventDataDay>(); //<datetime.day,values>


    public long GetReputationByCityID(int cityID)
    {
        long reputation = 0;
        foreach (var item in m_DaysData)
        {
            reputation += item.Value.GetReputationByCityID(cityID);
        }
        return reputation;
    }

    /// <summary>
    /// Starts from the current level and keeps the lowest. Example: current 12 with days at 10 and
    /// 11 gives 10.
    /// </summary>
    public int GetPlayerLevel()
    {
        int result = PlayerProfileManager.Instance.PlayerLevel;
        foreach (var item in m_DaysData)
        {
            if (item.Value.m_PlayerLevel < result)
            {
                result = item.Value.m_PlayerLevel;
            }
        }
        return result;
    }

    /// <summary>
    /// Adds to the caller's dictionary without clearing it, so callers pass a new dictionary to
    /// avoid counting amounts twice.
    /// </summary>
    public void GetCityReputationDict(Dictionary<int, long> city_reputation_dict)
    {
        foreach (var day in m_DaysData)
        {
            foreach (var city in day.Value.m_CityDict)
            {
                if (city_reputation_dict.ContainsKey(city.Key))
                {
                    city_reputation_dict[city.Key] += city.Value.m_Amount;
                }
                else
                {
                    city_reputation_dict.Add(city.Key, city.Value.m_Amount);
                }
            }
        }
    }

    /// <summary>
    /// Removes days whose end-of-day key is strictly before the given time, so the day during which
    /// the event starts is kept.
    /// </summary>
    public void RemoveOutdatedData(long event_stard_time)
    {
        List<long> list = m_DaysData.Keys.Where(x => x < event_stard_time).ToList();
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            m_DaysData.Remove(list[i]);
        }
    }

    /// <summary>
    /// Gains are bucketed by UTC calendar day, and the buffer's level is captured when a day's
    /// bucket is first created.
    /// </summary>
    public void AddReputation(int city_id, int city_level, int city_reputation_amount)
    {
        DateTime time = DateTime.UtcNow;
        DateTime endOfDay = new DateTime(time.Year, time.Month, time.Day, 23, 59, 59, 99);
        long dateKey = Tools.GetUnixTimeInSeconds(endOfDay);
        if (m_DaysData.ContainsKey(dateKey))
        {
            m_DaysData[dateKey].AddReputation(city_id, city_level, city_reputation_amount);
        }
        else
        {
            ReputationEventDataDay day = new ReputationEventDataDay();
            day.m_PlayerLevel = PlayerProfileManager.Instance.PlayerLevel;
            day.AddReputation(city_id, city_level, city_reputation_amount);
            m_DaysData.Add(dateKey, day);
        }

        // Past 8 buckets, days ending before today's end minus 7 days are removed. Example: 9
        // daily buckets for today back to 8 days ago lose only the oldest, leaving 8.
        if (m_DaysData.Count > 8)
        {
            DateTime limit = endOfDay.AddDays(-7);
            long limitKey = Tools.GetUnixTimeInSeconds(limit);
            RemoveOutdatedData(limitKey);
        }

        GetReputationByCityID(city_id);
    }

    /// <summary>
    /// Day keys are written as strings, and Restore parses them back with long.Parse.
    /// </summary>
    public void Store(Dictionary<string, object> gameData)
    {
        gameData.Add("Data_ID", m_Data_ID);
        Dictionary<string, object> daysData = new Dictionary<string, object>();
        foreach (var item in m_DaysData)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            item.Value.Store(data);
            daysData.Add(item.Key.ToString(), data);
        }
        gameData.Add("DaysData", daysData);
    }

    /// <summary>
    /// Replaces all days with the saved ones. A missing Data_ID defaults to 0.
    /// </summary>
    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            return false;
        }
        m_DaysData.Clear();
        Dictionary<string, object> daysData = gameData.GetData("DaysData");
        foreach (var item in daysData)
        {
            ReputationEventDataDay day = new ReputationEventDataDay();
            day.Restore(item.Value as Dictionary<string, object>);
            m_DaysData.Add(long.Parse(item.Key), day);
        }
        m_Data_ID = gameData.GetInt("Data_ID", 0);
        return true;
    }
}
/// <summary>
/// One day of reputation per city, together with the player level when the day's bucket was
/// created.
/// </summary>
[Serializable]
public class ReputationEventDataDay : IStorable
{
    public int m_PlayerLevel;
    public Dictionary<int, ReputationEventDataCity> m_CityDict = new Dictionary<int, ReputationEventDataCity>();

    public long GetReputationByCityID(int cityID)
    {

        if (m_CityDict.ContainsKey(cityID))
        {
            return m_CityDict[cityID].m_Amount;
        }
        return 0;
    }


    /// <summary>
    /// The city level is recorded only on the first gain of the day; later gains raise only the
    /// amount.
    /// </summary>
    public void AddReputation(int city_id,int city_level, int city_reputation_amount)
    {
        if (m_CityDict.ContainsKey(city_id))
        {
            m_CityDict[city_id].m_Amount += city_reputation_amount;
        }
        else
        {
            ReputationEventDataCity data = new ReputationEventDataCity();
            data.m_Level = city_level;
            data.m_Amount = city_reputation_amount;
            m_CityDict.Add(city_id,data);
        }
    }

    public void Store(Dictionary<string, object> gameData)
    {
        gameData.Add("PlayerLevel", m_PlayerLevel);
        Dictionary<string, object> cityReputationData = new Dictionary<string, object>();
        foreach (var item in m_CityDict)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            item.Value.Store(data);
            cityReputationData.Add(item.Key.ToString(), data);
        }
        gameData.Add("StoredCityData", cityReputationData);
    }

    /// <summary>
    /// Missing city data leaves the day empty, and a missing PlayerLevel reads as 0.
    /// </summary>
    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            return false;
        }

        m_PlayerLevel = gameData.GetInt("PlayerLevel", 0);
        Dictionary<string, object> storedCityData = gameData.GetData("StoredCityData");
        m_CityDict.Clear();
        if (storedCityData != null)
        {
            foreach (var item in storedCityData)
            {
                ReputationEventDataCity data = new ReputationEventDataCity();
                data.Restore(item.Value as Dictionary<string, object>);
                m_CityDict.Add(int.Parse(item.Key), data);
            }
        }
        return true;
    }
}

/// <summary>
/// A city's reputation amount for one day and the city level at its first gain that day; both read
/// as 0 when missing.
/// </summary>
[Serializable]
public class ReputationEventDataCity : IStorable
{
    public int m_Level; 
    public long m_Amount;

    public void Store(Dictionary<string, object> gameData)
    {
        gameData.Add("Level", m_Level);
        gameData.Add("Amount", m_Amount);
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null) return false;
        m_Level = gameData.GetInt("Level", 0);
        m_Amount = gameData.GetLong("Amount", 0);
        return true;
    }
}
