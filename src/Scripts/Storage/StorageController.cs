/*
 * Collects the save state of a fixed, ordered set of game managers into one profile file and feeds
 * it back to them, and keeps statistics and reputation-event data in two more files. Shared
 * managers write at the top level of the profile; the others write under locations[location id],
 * or also at the top level when the id is Location.DEFAULT_ITEM_ID. Store only schedules a write
 * that LateUpdate carries out after a delay, and LateUpdate also queues the last stored or
 * restored profile to the server once a minute. Init or Clear must run before StoreImmediate or
 * Restore, since only Reset creates the storages, data and manager list.
 */
using Drameren.WindowsPlugin;
using MiniJSON;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class StorageController
{
    public const string STORAGE_PLAYER_PROFILE_MANAGER_KEY = "PlayerProfileManager";
    /// <summary>
    /// Seconds between automatic SendProfileToServer calls from LateUpdate.
    /// </summary>
    private const float SEND_PROFILE_TIME_INTERVAL = 60;
    /// <summary>
    /// Debounce delay in seconds: LateUpdate writes once more than 5 seconds have passed since the
    /// first Store call of a burst.
    /// </summary>
    private const float PENDING_STORE_TIME_INTERVAL = 5f;

    /// <summary>
    /// All paths lie in Application.persistentDataPath; the replacement, backup and bad-copy files
    /// concern only the profile and are handled by the Replace and Create methods, never by Store
    /// or Restore.
    /// </summary>
    private readonly string m_ProfileFilename;
    private readonly string m_ProfileReplacementFilename;
    private readonly string m_ProfileBackupFilename;
    private readonly string m_BadProfileFilename;
    private readonly string m_StatisticsFilename;
    private readonly string m_ReputationEventFilename;

    private IStorage m_ProfileStorage;
    private IStorage m_StatisticsStorage;
    private IStorage m_ReputationEventStorage;

    /// <summary>
    /// Kept between saves: StoreImmediate writes into this same dictionary, so entries it does not
    /// touch, such as other locations under "locations", survive from earlier Restore or
    /// StoreImmediate calls.
    /// </summary>
    private Dictionary<string, object> m_ProfileData;
    private Dictionary<string, object> m_StatisticsData;
    private Dictionary<string, object> m_ReputationEventData;

    private List<StorableObject> m_StorableObjects;

    private bool m_PendingStoreFlag;
    private float m_PendingStoreFlagTimestamp;
    /// <summary>
    /// True only while Restore runs; StoreImmediate and SendProfileToServer return at once while it
    /// is set, so a manager that triggers them during its own Restore cannot save a half-restored
    /// profile.
    /// </summary>
    private bool m_RestoreInProgressFlag;
    private bool m_AllowSendProfileFlag = true;

    private float m_SendProfileRemainingTime;
    /// <summary>
    /// Selects the container for non-shared managers; it is fixed at construction.
    /// </summary>
    private readonly int m_LocationItemId;

    public StorageController(int locationItemId)
    {
        m_LocationItemId = locationItemId;
        m_ProfileFilename = Path.Combine(Application.persistentDataPath, "gameData.json");
        m_ProfileReplacementFilename = Path.Combine(Application.persistentDataPath, "restoredGameData.json");
        m_ProfileBackupFilename = Path.Combine(Application.persistentDataPath, "gameData.json.bak");
        m_BadProfileFilename = Path.Combine(Application.persistentDataPath, "gameData.json.bad");
        m_StatisticsFilename = Path.Combine(Application.persistentDataPath, "statistics.json");
        m_ReputationEventFilename = Path.Combine(Application.persistentDataPath, "reData.json");
    }

    /// <summary>
    /// Gates only the profile write in StoreImmediate; the statistics and reputation files are
    /// written either way. Its negation is sent to the server as loadEnabled.
    /// </summary>
    public bool AllowStoreProfileFlag { get; set; }

    public bool AllowSendProfileFlag
    {
        get
        {
            return m_AllowSendProfileFlag;
        }
        set
        {
            m_AllowSendProfileFlag = value;
        }
    }

    public void Init()
    {
        Reset();
    }

    /// <summary>
    /// Deletes the profile, statistics and reputation files but keeps the backup, bad copy and
    /// replacement, then drops all in-memory data.
    /// </summary>
    public void Clear()
    {
        if (ServicesContainer.File.Exists(m_ProfileFilename))
        {
            ServicesContainer.File.Delete(m_ProfileFilename);
        }

        if (ServicesContainer.File.Exists(m_StatisticsFilename))
        {
            ServicesContainer.File.Delete(m_StatisticsFilename);
        }

        if (ServicesContainer.File.Exists(m_ReputationEventFilename))
        {
            ServicesContainer.File.Delete(m_ReputationEventFilename);
        }

        Reset();
    }

    private void Reset()
    {
        m_ProfileStorage = new JSONStorage();
        m_StatisticsStorage = new JSONStorage();
        m_ReputationEventStorage = new JSONStorage();

        m_ProfileData = new Dictionary<string, object>();
        m_StatisticsData = new Dictionary<string, object>();
        m_ReputationEventData = new Dictionary<string, object>();

        // Store and Restore call the managers in this list order; a third argument of true stores
        // a manager at the top level, shared by all locations, and false stores it per location.
        m_StorableObjects = new List<StorableObject>();

        // NOTE: Change restore order carefully!

        m_StorableObjects.Add(new StorableObject("SoundManager", SoundManager.Instance, true));
        m_StorableObjects.Add(new StorableObject(STORAGE_PLAYER_PROFILE_MANAGER_KEY, PlayerProfileManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("LocationManager", LocationManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("GameSessionManager", GameSessionManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("GlobalMapZoneManager", GlobalMapZoneManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("RouteManager", RouteManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("CityScreenManager", CityScreenManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("ContractManager", ContractManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("TransportManager", TransportManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("MapQuartersManager", MapQuartersManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("MineManager", MineManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("MapBuildingsManager", MapBuildingsManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("InventoryManager", InventoryManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("ResourceProductivityManager", ResourceProductivityManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("QuestManager", QuestManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("BridgeManager", BridgeManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("CityReputationManager", CityReputationManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("RandomManager", RandomManager.Instance, false));
        m_StorableObjects.Add(new StorableObject("FacebookMineAdminManager", FacebookMineAdminManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("ConnectToSocialManager", ConnectToSocialManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("GiftManager", GiftManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("FyberManager", FyberManager.Instance, true));

        m_StorableObjects.Add(new StorableObject("WindowsManager", WindowsManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("ResearchManager", ResearchManager.Instance, true));
        m_StorableObjects.Add(new StorableObject("LimitedPurchasesManager", LimitedPurchasesManager.Instance, true));

        m_StorableObjects.Add(new StorableObject("ServerPendingRewardManager", ServerPendingRewardManager.Instance, true));

        m_StorableObjects.Add(new StorableObject("TutorialManager", TutorialManager.Instance, false));

        m_StorableObjects.Add(new StorableObject("LogicTimeManager", LogicTimeManager.Instance, true));

        m_PendingStoreFlag = false;
        m_RestoreInProgressFlag = false;

        // The first automatic server send happens one full interval after Reset.
        m_SendProfileRemainingTime = SEND_PROFILE_TIME_INTERVAL;

        AllowStoreProfileFlag = true;
        AllowSendProfileFlag = true;
    }

    /// <summary>
    /// Only the first call of a burst sets the timestamp, so repeated calls do not postpone the
    /// write; for example, Store at 10.0 s and again at 13.0 s still writes at the first LateUpdate
    /// after 15.0 s.
    /// </summary>
    public void Store()
    {
        if (!m_PendingStoreFlag)
        {
            m_PendingStoreFlag = true;
            m_PendingStoreFlagTimestamp = Time.time;
        }
    }

    public void StoreImmediate()
    {
        if (m_RestoreInProgressFlag)
        {
            return;
        }

        PlayerPrefs.Save();

        if (AllowStoreProfileFlag)
        {
            // Stamped on every write, at the top level whatever the location.
            m_ProfileData["client_version"] = GameManager.Instance.ClientBundleVersion;

            // Top level container
            var containerAll = m_ProfileData;

            // Container for this location only.
            Dictionary<string, object> containerLocal;

            if (m_LocationItemId == Location.DEFAULT_ITEM_ID)
            {
				containerLocal = m_ProfileData; // store data in top level container
			}
            else
            {
				// A fresh dictionary replaces locations[id] each time, so only the keys written in
				// this pass remain for the current location.
				containerLocal = new Dictionary<string, object>();

				var locContainer = GetOrCreateLocationContainer();
				locContainer[m_LocationItemId.ToString()] = containerLocal;
			}

            foreach (var item in m_StorableObjects)
            {
                // Each manager fills its own empty dictionary, which then replaces the previous
                // entry under its key.
                var itemData = new Dictionary<string, object>();
                item.m_Object.Store(itemData);

                // put object data into appropriate container
                if (item.m_Shared)
                {
                    containerAll[item.m_Key] = itemData; // into global container
                }
                else
                {
                    containerLocal[item.m_Key] = itemData; // into container for current location
                }
            }
            m_ProfileStorage.Store(m_ProfileFilename, m_ProfileData);
        }

        // Rebuilt from scratch every time, unlike the profile tree.
        m_StatisticsData = new Dictionary<string, object>();
        StatisticsManager.Instance.Store(m_StatisticsData);

        m_StatisticsStorage.Store(m_StatisticsFilename, m_StatisticsData);

        m_ReputationEventData = new Dictionary<string, object>();
        ReputationEventManager.Instance.Store(m_ReputationEventData);
        m_ReputationEventStorage.Store(m_ReputationEventFilename, m_ReputationEventData);

        PlayerPrefs.Save();
        m_PendingStoreFlag = false;
    }

    public void Restore()
    {
        if (!m_RestoreInProgressFlag)
        {
            m_RestoreInProgressFlag = true;
            // A missing profile file gives an empty dictionary, so every manager then receives an
            // empty data dictionary.
            m_ProfileData = m_ProfileStorage.Restore(m_ProfileFilename);

            // Top level container
            var containerAll = m_ProfileData;

            // Container for this location only.
            Dictionary<string, object> containerLocal;

            if (m_LocationItemId == Location.DEFAULT_ITEM_ID)
            {
                containerLocal = m_ProfileData; // read data directly from top level container
            }
            else
            {
                // Creating the container here adds an empty "locations" entry to m_ProfileData; a
                // location with no saved entry, for example a first visit to id 5, gives a new
                // empty dictionary through GetData.
                var locContainer = GetOrCreateLocationContainer();
                containerLocal = locContainer.GetData(m_LocationItemId.ToString());
            }

            foreach (var item in m_StorableObjects)
            {
                Dictionary<string, object> itemData;

                if (item.m_Shared)
                {
                    // shared - read from top level container
                    itemData = containerAll.GetData(item.m_Key);
                }
                else
                {
                    // local - read from container for current location
                    itemData = containerLocal.GetData(item.m_Key);
                }

				// GetData returns an empty dictionary for missing or malformed entries, so each
				// Restore receives a non-null argument.
				item.m_Object.Restore(itemData);
            }

            // Failures here are logged and replaced by empty data without undoing the profile
            // restore above; the two files are handled independently.
            try
            {
                m_StatisticsData = m_StatisticsStorage.Restore(m_StatisticsFilename);
                StatisticsManager.Instance.Restore(m_StatisticsData);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                m_StatisticsData = new Dictionary<string, object>();
            }

            try
            {
                m_ReputationEventData = m_ReputationEventStorage.Restore(m_ReputationEventFilename);
                ReputationEventManager.Instance.Restore(m_ReputationEventData);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                m_ReputationEventData = new Dictionary<string, object>();
            }

            m_RestoreInProgressFlag = false;
        }
    }

    /// <summary>
    /// Overwrites any older backup with the file on disk, not with unsaved in-memory state.
    /// </summary>
    public void CreateBackup()
    {
        if (ServicesContainer.File.Exists(m_ProfileFilename))
        {
            ServicesContainer.File.Copy(m_ProfileFilename, m_ProfileBackupFilename, true);
        }
    }

    /// <summary>
    /// Never throws: copy errors are only logged.
    /// </summary>
    public void CreateBadProfileCopy()
    {
        try
        {
            if (ServicesContainer.File.Exists(m_ProfileFilename))
            {
                ServicesContainer.File.Copy(m_ProfileFilename, m_BadProfileFilename, true);
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// The profile is deleted first, so with no backup present the next Restore finds no file and
    /// gives every manager empty data.
    /// </summary>
    public void ReplaceProfileWithBackup()
    {
        if (ServicesContainer.File.Exists(m_ProfileFilename))
        {
            ServicesContainer.File.Delete(m_ProfileFilename);
        }

        if (ServicesContainer.File.Exists(m_ProfileBackupFilename))
        {
            ServicesContainer.File.Copy(m_ProfileBackupFilename, m_ProfileFilename, true);
        }
    }

    /// <summary>
    /// Does nothing without a replacement file; Move consumes that file, so
    /// DoesProfileReplacementExist returns false afterwards.
    /// </summary>
    public void ReplaceProfileWithReplacement()
    {
        if (ServicesContainer.File.Exists(m_ProfileReplacementFilename))
        {
            if (ServicesContainer.File.Exists(m_ProfileFilename))
            {
                ServicesContainer.File.Delete(m_ProfileFilename);
            }

            ServicesContainer.File.Move(m_ProfileReplacementFilename, m_ProfileFilename);
        }
    }

    /// <summary>
    /// Sends the last stored or restored tree, or profileJsonOverride when that is non-empty; it
    /// does not ask the managers for fresh data, so call StoreImmediate first when the current
    /// state must go out. Each gate returns silently.
    /// </summary>
    public void SendProfileToServer(bool ignoreServerTime, string profileJsonOverride = null)
    {
        if (!AllowSendProfileFlag)
        {
            return;
        }

        if (m_RestoreInProgressFlag)
        {
            return;
        }

        if (string.IsNullOrEmpty(profileJsonOverride) && m_ProfileData == null)
        {
            return;
        }

        var profileJson = string.IsNullOrEmpty(profileJsonOverride) ?
            Json.Serialize(m_ProfileData) : profileJsonOverride;
        if (profileJson == null)
        {
            return;
        }

        var compressedProfile = DeflateStringCompression.Compress(profileJson);
        if (compressedProfile == null)
        {
            return;
        }

        var profile = new RemotePlayerProfile(new LocalPlayerProfile());
        var profileCrypted = profile.GetCompressedProfile();

        var loadEnabled = !AllowStoreProfileFlag;

        var saveCommand = new SaveProfileCommand(compressedProfile, profileCrypted, loadEnabled);
        // Get level and exp from profile itself if it was overridden
        try
        {
            if (!string.IsNullOrEmpty(profileJsonOverride))
            {
                // Level and experience come from the override's PlayerProfileManager entry under
                // player_data. The (int)(long) casts work because MiniJSON parses whole numbers as
                // long. A value stored as a double throws InvalidCastException, which is logged
                // and leaves the command without the override.
                var rootObj = (Dictionary<string, object>) Json.Deserialize(profileJsonOverride);
                var ppmObj = (Dictionary<string, object>) rootObj[STORAGE_PLAYER_PROFILE_MANAGER_KEY];
                var playerObj = (Dictionary<string, object>) ppmObj["player_data"];

                var level = (int) (long) playerObj["player_level"];
                var exp = (int) (long) playerObj["expirience"];

                saveCommand.OverrideStateLevelAndExp(level, exp);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        saveCommand.IgnoreServerTime = ignoreServerTime;
        // Only enqueued on the transport; this method does not wait for a response.
        ServerCommandTransport.Instance.EnqueueCommand(saveCommand);
    }

    /// <summary>
    /// Time.time and Time.deltaTime are scaled game time, so both delays stretch or stop with
    /// Time.timeScale.
    /// </summary>
    public void LateUpdate()
    {
        if (m_PendingStoreFlag)
        {
            var elapsedTime = Time.time - m_PendingStoreFlagTimestamp;

            if (elapsedTime > PENDING_STORE_TIME_INTERVAL)
            {
                m_PendingStoreFlag = false;
                StoreImmediate();
            }
        }

        m_SendProfileRemainingTime -= Time.deltaTime;

        if (m_SendProfileRemainingTime <= 0)
        {
            SendProfileToServer(false);
            // Reset to the full interval, dropping any overshoot, even when a gate made
            // SendProfileToServer return without sending.
            m_SendProfileRemainingTime = SEND_PROFILE_TIME_INTERVAL;
        }
    }

    /// <summary>
    /// A "locations" value that is missing or not a dictionary is replaced by a new empty one
    /// stored in m_ProfileData.
    /// </summary>
    private Dictionary<string, object> GetOrCreateLocationContainer()
    {
        Dictionary<string, object> result = null;

        if (m_ProfileData.ContainsKey("locations"))
        {
            result = m_ProfileData["locations"] as Dictionary<string, object>;
        }

        if (result == null)
        {
            result = new Dictionary<string, object>();
            m_ProfileData["locations"] = result;
        }
        return result;
    }

    /// <summary>
    /// Removes the entry only in memory; the change reaches disk with the next StoreImmediate. The
    /// default location keeps its data at the top level, so it is left alone here; if the id is the
    /// current location, the next StoreImmediate writes it again.
    /// </summary>
    public void ResetLocationData(int locationItemId)
    {
        if (locationItemId != Location.DEFAULT_ITEM_ID)
        {
            var container = GetOrCreateLocationContainer();
			container.Remove(locationItemId.ToString());
        }
    }

	public bool DoesProfileExist()
	{
		return ServicesContainer.File.Exists(m_ProfileFilename);
	}

	public bool DoesProfileReplacementExist()
	{
		return ServicesContainer.File.Exists(m_ProfileReplacementFilename);
	}

	/// <summary>
	/// Binds a manager to its profile key and its shared flag.
	/// </summary>
	private class StorableObject
    {
        public string m_Key;
        public IStorable m_Object;
        public bool m_Shared;

        public StorableObject(string key, IStorable obj, bool shared)
    {
            m_Key = key;
            m_Object = obj;
            m_Shared = shared;
        }
    }
}
